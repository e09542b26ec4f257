/*
 * Requests suggested records for one module. The module name goes into the path, and the request
 * targets the v7.0 server interface.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("myday/module/{Module}")]
  [RestServerInterfaceVersion("v7.0")]
  public class GetSuggestedRecordsRestCall : XrmRestCall<SuggestedDataObjectList>
  {
    private string Module { get; }

    public GetSuggestedRecordsRestCall(string module)
    {
      Module = module;
    }
  }
}
