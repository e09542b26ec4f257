/*
 * Requests the full resource list with entries-per-page fixed at -1, and exposes IfNoneMatchEtag
 * for IETagRestCall.
 */
using VelreRa.Attributes;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("/resource/full")]
  [QueryParameter("entries-per-page", "-1")]
  public class GetResourcesRestCall : XrmRestCall<PermissionOwnerList<ResourceObject>>, IETagRestCall
  {
    public string IfNoneMatchEtag { get; set; }
  }
}
