/*
 * Fetches the icon with the given id from tags/icon/{IconId} under interface version v7.0. It
 * returns a StreamWithETag and carries an IfNoneMatchEtag value.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;

namespace LorleRix.Backend.Rest.Calls.Tagging
{
    [RestPath("tags/icon/{IconId}")]
    [RestServerInterfaceVersion("v7.0")]
    public class GetSmartTagIconRestCall : XrmRestCall<StreamWithETag>, IETagRestCall
    {
        public GetSmartTagIconRestCall(string iconId)
        {
            IconId = iconId;
        }

        public string IconId { get; }

        public string IfNoneMatchEtag { get; set; }
    }
}
