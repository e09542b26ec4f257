/*
 * Requests a user image by GUID with optional size limits, naming the size query parameters
 * Max-width and Max-height; the base class supplies everything else.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [QueryParameter("Max-width", "{MaxWidth}")]
    [QueryParameter("Max-height", "{MaxHeight}")]

    public class GwGetUserImageRestCall : GetUserImageRestCallBase
    {
        public GwGetUserImageRestCall(GUID gguid, int? maxWidth = null, int? maxHeight = null)
            : base(gguid, maxWidth, maxHeight)
        {
        }
    }
}
