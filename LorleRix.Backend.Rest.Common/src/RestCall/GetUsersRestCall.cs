/*
 * Requests the full user list with entries-per-page fixed at -1, and exposes the ETag slot of
 * IETagRestCall.
 */
using VelreRa.Attributes;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("/user/full")]
  [QueryParameter("entries-per-page", "-1")]
  public class GetUsersRestCall : XrmRestCall<PermissionOwnerList<UserObject>>, IETagRestCall
  {
    public string IfNoneMatchEtag { get; set; }
  }
}
