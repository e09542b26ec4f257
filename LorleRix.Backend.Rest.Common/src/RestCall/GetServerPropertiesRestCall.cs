/*
 * Posts a collection of property group names to the property endpoint and reads the answer as
 * ServerProperties. The POST attribute names PropertyGroups as the body source.
 */
using System.Collections.Generic;
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity.Property;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("property")]
  [HttpMethodPost("PropertyGroups")]
  [HttpHeader("Content-Type", "application/json")]
  public class GetServerPropertiesRestCall : XrmRestCall<ServerProperties>
  {
    public IEnumerable<string> PropertyGroups { get; }

    public GetServerPropertiesRestCall(IEnumerable<string> propertyGroups)
    {
      PropertyGroups = propertyGroups;
    }
  }
}
