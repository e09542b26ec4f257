/*
 * Fetches the full resource list as a PermissionOwnerList of ResourceObject, with entries-per-page
 * fixed at -1 and an optional ETag value.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("resource/full")]
    [QueryParameter("entries-per-page", "-1")]
    public class GetResourcesRestCall : XrmRestCall<PermissionOwnerList<ResourceObject>>, IETagRestCall
    {
        public string IfNoneMatchEtag { get; set; }
    }
}
