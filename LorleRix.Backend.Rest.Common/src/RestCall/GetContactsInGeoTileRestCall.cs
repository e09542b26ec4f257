/*
 * Requests the contacts in one geo tile of a map session, with an optional search center and
 * radius as query parameters. The constructor turns the optional doubles into invariant-culture
 * strings and uses "0.0" when a value is missing.
 */
using System.Globalization;
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity.Maps;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [HttpHeader("Accept", "application/json")]
    [RestServerInterfaceVersion("v6.0")]
    [RestPath("geodata/session/{SessionId}/{GeoTileId}")]
    [QueryParameter("searchCenterLatitude", "{SearchCenterLatitude}")]
    [QueryParameter("searchCenterLongitude", "{SearchCenterLongitude}")]
    [QueryParameter("searchRadius", "{SearchRadius}")]
    [IgnoreSerializeToStream]
    public class GetContactsInGeoTileRestCall : XrmRestCall<ContactsInGeoTileList>
    {
        public string SessionId { get; }

        public string GeoTileId { get; }

        public string SearchCenterLatitude { get; }

        public string SearchCenterLongitude { get; }

        public string SearchRadius { get; }

        public GetContactsInGeoTileRestCall(string sessionId, string geoTileId, double? searchCenterLatitude = null, double? searchCenterLongitude = null, double? searchRadius = null)
        {
            SessionId = sessionId;
            GeoTileId = geoTileId;
            // Invariant culture keeps "." as the decimal separator, so 48.5 is sent as "48.5" even
            // under a culture that writes "48,5". A null value becomes "0.0".
            SearchCenterLatitude = searchCenterLatitude?.ToString(CultureInfo.InvariantCulture) ?? "0.0";
            SearchCenterLongitude = searchCenterLongitude?.ToString(CultureInfo.InvariantCulture) ?? "0.0";
            SearchRadius = searchRadius?.ToString(CultureInfo.InvariantCulture) ?? "0.0";
        }
    }
}
