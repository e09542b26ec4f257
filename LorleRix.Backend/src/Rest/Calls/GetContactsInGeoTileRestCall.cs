/*
 * Describes a request for the contacts in one geo tile of a session, with an optional search
 * circle given by its center and radius. The constructor turns each optional number into an
 * invariant-culture string, so the decimal separator is always a dot whatever the machine culture.
 * Any value left null is sent as "0.0".
 */
using System.Globalization;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Maps;

namespace LorleRix.Backend.Rest.Calls
{
    [RestServerInterfaceVersion("v6.0")]
    [HttpHeader("Accept", "application/json")]
    [RestPath("geodata/session/{SessionId}/{GeoTileId}")]
    [QueryParameter("searchCenterLatitude", "{SearchCenterLatitude}")]
    [QueryParameter("searchCenterLongitude", "{SearchCenterLongitude}")]
    [QueryParameter("searchRadius", "{SearchRadius}")]
    public class GetContactsInGeoTileRestCall : XrmRestCall<ContactsInGeoTileList>
    {
        public GetContactsInGeoTileRestCall(string sessionId, string geoTileId, double? searchCenterLatitude = null, double? searchCenterLongitude = null, double? searchRadius = null)
        {
            SessionId = sessionId;
            GeoTileId = geoTileId;
            // For example, 48.5 becomes "48.5" on any culture, and a missing latitude is sent as
            // "0.0" rather than being left out.
            SearchCenterLatitude = searchCenterLatitude?.ToString(CultureInfo.InvariantCulture) ?? "0.0";
            SearchCenterLongitude = searchCenterLongitude?.ToString(CultureInfo.InvariantCulture) ?? "0.0";
            SearchRadius = searchRadius?.ToString(CultureInfo.InvariantCulture) ?? "0.0";
        }

        public string SessionId { get; }
        public string GeoTileId { get; }
        public string SearchCenterLatitude { get; }
        public string SearchCenterLongitude { get; }
        public string SearchRadius { get; }
    }
}
