/*
 * Adds width and height query parameters, filled from MaxWidth and MaxHeight, to the base user
 * image call; both limits default to null.
 */
using VelreRa.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [QueryParameter("width", "{MaxWidth}"),
     QueryParameter("height", "{MaxHeight}")]
    public class OpenGetUserImageRestCall : GetUserImageRestCallBase
    {
        public OpenGetUserImageRestCall(GUID gguid, int? maxWidth = null, int? maxHeight = null) : base(gguid, maxWidth, maxHeight)
        {
        }
    }
}
