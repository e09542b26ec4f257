/*
 * Requests geodata for a map area within an existing session. The corner coordinates and an
 * optional zoom level are passed as query parameters on interface v6.0.
 */
using System.Globalization;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Maps;

namespace LorleRix.Backend.Rest.Calls
{
    [RestServerInterfaceVersion("v6.0")]
    [RestPath("geodata/session/{SessionId}")]
    [QueryParameter("topLeftLatitude", "{TopLeftLatitude}")]
    [QueryParameter("bottomRightLatitude", "{BottomRightLatitude}")]
    [QueryParameter("topLeftLongitude", "{TopLeftLongitude}")]
    [QueryParameter("bottomRightLongitude", "{BottomRightLongitude}")]
    [QueryParameter("zoomLevel", "{ZoomLevel}")]
    public class OpenGetContactsInAreaRestCall : XrmRestCall<GeoSessionDataList>
    {
        public string SessionId { get; }
        public string TopLeftLatitude { get; }
        public string BottomRightLatitude { get; }
        public string TopLeftLongitude { get; }
        public string BottomRightLongitude { get; }
        /// <summary>
        /// Stays null when the caller gives no zoom level.
        /// </summary>
        public int? ZoomLevel { get; }

        public OpenGetContactsInAreaRestCall(
            string sessionId,
            double topLeftLatitude, double bottomRightLatitude,
            double topLeftLongitude, double bottomRightLongitude,
            int? zoomLevel = null)
        {
            // A fresh NumberFormatInfo with a dot separator formats the coordinates instead of the
            // current culture, so 48.5 is sent as "48.5" even where the culture would write
            // "48,5".
            var doubleFormat = new NumberFormatInfo { NumberDecimalSeparator = "." };

            SessionId = sessionId;
            TopLeftLatitude = topLeftLatitude.ToString(doubleFormat);
            BottomRightLatitude = bottomRightLatitude.ToString(doubleFormat);
            TopLeftLongitude = topLeftLongitude.ToString(doubleFormat);
            BottomRightLongitude = bottomRightLongitude.ToString(doubleFormat);
            ZoomLevel = zoomLevel;
        }
    }
}
