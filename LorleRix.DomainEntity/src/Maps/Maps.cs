using System.Collections.Generic;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;
using LorleRix.DomainEntity.EntityConverter;

namespace LorleRix.DomainEntity.Maps
{
    /// <summary>
    /// One marker of a map view session: a geo tile with the number of addresses in it (GeoJSON
    /// feature). The popup members are filled by the map while it shows the marker.
    /// </summary>
    [JsonConverter(typeof(GeoSessionDataPointConverter))]
    public class GeoSessionDataPoint
    {
        public string Type { get; set; }

        public string GeometryType { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string GeoTileIdShort { get; set; }

        public int Count { get; set; }

        public GUID AddressGuid { get; set; }

        public GUID SourceGuid { get; set; }

        public ObjectTypeName SourceObjectTypeName { get; set; }

        public bool Selected { get; set; }

        public string PopupContent { get; set; }

        public string PopupContactImage { get; set; }

        public MapsPopupStyle MapsPopupStyle { get; set; }
    }

    /// <summary>
    /// The markers of a map view session. Serialised through GeoSessionDataPointListConverter; the
    /// session id comes from the Location header of the call that opened the session.
    /// </summary>
    [JsonConverter(typeof(GeoSessionDataPointListConverter))]
    public class GeoSessionDataList : List<GeoSessionDataPoint>
    {
        public string SessionId { get; set; }
    }

    /// <summary>
    /// An address (or source record) inside a geo tile. Serialised through ContactsInGeoTileConverter.
    /// </summary>
    [JsonConverter(typeof(ContactsInGeoTileConverter))]
    public class ContactsInGeoTile
    {
        public GUID AddressGuid { get; set; }

        public GUID SourceGuid { get; set; }

        public string ChristianName { get; set; }

        public string Name { get; set; }

        public string Street1 { get; set; }

        public string Zip1 { get; set; }

        public string Town1 { get; set; }

        public string Country1 { get; set; }

        public bool IsOrganisation { get; set; }
    }

    /// <summary>
    /// The addresses in a geo tile or near a location.
    /// </summary>
    public class ContactsInGeoTileList : List<ContactsInGeoTile>
    {
    }
}
