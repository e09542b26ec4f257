/*
 * Fetches the tag list, passing an ETag through IfNoneMatchEtag when the caller sets one.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("tags/list")]
    public class GetTagListRestCall : XrmRestCall<TagList>, IETagRestCall
    {
        public string IfNoneMatchEtag { get; set; }
    }
}
