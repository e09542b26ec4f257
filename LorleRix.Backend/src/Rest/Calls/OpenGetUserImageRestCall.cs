/*
 * Requests a user image by GUID with optional size limits, naming the size query parameters width
 * and height; the base class supplies everything else.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [QueryParameter("width", "{MaxWidth}")]
    [QueryParameter("height", "{MaxHeight}")]

    public class OpenGetUserImageRestCall : GetUserImageRestCallBase
    {
        public OpenGetUserImageRestCall(GUID gguid, int? maxWidth = null, int? maxHeight = null)
            : base(gguid, maxWidth, maxHeight)
        {
        }
    }
}
