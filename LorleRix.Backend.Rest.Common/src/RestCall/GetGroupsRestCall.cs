/*
 * Fetches groups in full with entries-per-page fixed at -1, plus the IfNoneMatchEtag property from
 * IETagRestCall.
 */
using VelreRa.Attributes;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("/group/full")]
    [QueryParameter(name: "entries-per-page", value: "-1")]
    public class GetGroupsRestCall : XrmRestCall<PermissionOwnerList<GroupObject>>, IETagRestCall
    {
        public string IfNoneMatchEtag { get; set; }
    }
}
