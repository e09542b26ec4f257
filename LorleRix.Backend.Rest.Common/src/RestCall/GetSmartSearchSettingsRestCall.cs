/*
 * Requests the smart search settings and exposes the ETag slot that IETagRestCall declares.
 */
using VelreRa.Attributes;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity.Settings;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("/settings/smartsearch")]
  public class GetSmartSearchSettingsRestCall : XrmRestCall<SmartSearchSettingsObject>, IETagRestCall
  {
    public string IfNoneMatchEtag { get; set; }
  }
}
