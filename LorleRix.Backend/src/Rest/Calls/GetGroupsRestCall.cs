/*
 * Fetches the full group list as a PermissionOwnerList of GroupObject, with entries-per-page fixed
 * at -1 and an optional ETag value.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("group/full")]
    [QueryParameter("entries-per-page", "-1")]
    public class GetGroupsRestCall : XrmRestCall<PermissionOwnerList<GroupObject>>, IETagRestCall
    {       
        public string IfNoneMatchEtag { get; set; }
    }
}
