/*
 * Requests geo data of an existing map session inside a rectangle, sending the corners and an
 * optional zoom level as query parameters under interface v6.0. The session id can be the
 * SessionId that OpenInitializeMapViewSessionRestCall stores on its result. The coordinates become
 * strings in the constructor, so their query text is fixed once the call is built.
 */
using System.Globalization;
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity.Maps;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("geodata/session/{SessionId}"),
     RestServerInterfaceVersion("v6.0"),
     QueryParameter("topLeftLatitude", "{TopLeftLatitude}"),
     QueryParameter("bottomRightLatitude", "{BottomRightLatitude}"),
     QueryParameter("topLeftLongitude", "{TopLeftLongitude}"),
     QueryParameter("bottomRightLongitude", "{BottomRightLongitude}"),
     QueryParameter("zoomLevel", "{ZoomLevel}")]
    public class OpenGetContactsInAreaRestCall : XrmRestCall<GeoSessionDataList>
    {
        public string SessionId { get; }
        public string TopLeftLatitude { get; }
        public string BottomRightLatitude { get; }
        public string TopLeftLongitude { get; }
        public string BottomRightLongitude { get; }
        public int? ZoomLevel { get; }

        public OpenGetContactsInAreaRestCall(string sessionId, double topLeftLatitude, double bottomRightLatitude, double topLeftLongitude, double bottomRightLongitude, int? zoomLevel = null)
        {
            // Forces "." as the decimal separator whatever the current culture, so 48.25 becomes
            // "48.25" where a comma culture would give "48,25".
            var format = new NumberFormatInfo {NumberDecimalSeparator = "."};
            SessionId = sessionId;
            TopLeftLatitude = topLeftLatitude.ToString(format);
            BottomRightLatitude = bottomRightLatitude.ToString(format);
            TopLeftLongitude = topLeftLongitude.ToString(format);
            BottomRightLongitude = bottomRightLongitude.ToString(format);
            ZoomLevel = zoomLevel;
        }
    }
}
