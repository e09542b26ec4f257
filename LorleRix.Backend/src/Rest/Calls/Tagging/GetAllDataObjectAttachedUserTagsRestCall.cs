/*
 * Fetches the user tag list from tags/list and carries an IfNoneMatchEtag value through
 * IETagRestCall.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Tagging;

namespace LorleRix.Backend.Rest.Calls.Tagging
{
    [RestPath("tags/list")]
    public class GetAllDataObjectAttachedUserTagsRestCall : XrmRestCall<UserTagList>, IETagRestCall
    {
        public string IfNoneMatchEtag { get; set; }
    }
}
