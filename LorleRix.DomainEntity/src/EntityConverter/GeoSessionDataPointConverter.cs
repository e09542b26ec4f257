/*
 * Reads one feature object into a GeoSessionDataPoint. The object has a type string, a geometry
 * holding a type and coordinates, and a properties bag. Writing is not supported and throws.
 * Optional properties that are absent, empty or unparsable fall back to 0, an empty GUID string or
 * null instead of failing.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Maps;

namespace LorleRix.DomainEntity.EntityConverter
{
    public class GeoSessionDataPointConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);

            var type = jObject["type"]?.ToString();

            var geometryToken = jObject["geometry"];
            // geometry and, further down, properties must be present, since their members are read
            // without a null check.
            var geometryType = geometryToken["type"]?.ToString();
            var coordinatesToken = geometryToken["coordinates"];
            double lat = 0.0d, lon = 0.0d;
            // Coordinates are used only when there are exactly two entries, the first becoming
            // Latitude and the second Longitude; any other count, such as a three-value array,
            // leaves both at 0.0.
            if (coordinatesToken != null && coordinatesToken.Count() == 2)
            {
                lat = coordinatesToken[0].Value<double>();
                lon = coordinatesToken[1].Value<double>();
            }
            
            var propertiesToken = jObject["properties"];
            // GEOTILEID_SHORT is required, because a missing key fails on ToString.
            string geoTileIdShort = propertiesToken["GEOTILEID_SHORT"].ToString();
            
            string countRaw = propertiesToken["CNT"]?.ToString();
            int count = 0;
            if (!String.IsNullOrEmpty(countRaw))
            {
                // TryParse sets count to 0 when parsing fails, so "12" gives 12, while "12.5" or
                // "abc" gives 0.
                Int32.TryParse(countRaw, out count);
            }
            
            string guidRaw = propertiesToken["ADDRESSGGUID"]?.ToString();
            string addressGuid = String.Empty;
            // Each GUID text is kept only when GUID.IsValid accepts it; otherwise the empty string
            // is what gets cast to GUID below.
            if(!String.IsNullOrEmpty(guidRaw) && GUID.IsValid(guidRaw)) 
            {
                addressGuid = (string) GUID.Parse(guidRaw);
            }
            string sourceGuidRaw = propertiesToken["SOURCEGGUID"]?.ToString();
            string sourceGuid = String.Empty;
            if(!String.IsNullOrEmpty(sourceGuidRaw) && GUID.IsValid(sourceGuidRaw))
            {
                sourceGuid = (string) GUID.Parse(sourceGuidRaw);
            }

            string sourceObjectTypeRaw = propertiesToken["SOURCEOBJECTTYPE"]?.ToString();
            ObjectTypeName sourceObjectType = null;
            if (!String.IsNullOrEmpty(sourceObjectTypeRaw))
            {
                sourceObjectType = new ObjectTypeName(sourceObjectTypeRaw);
            }
            
            return new GeoSessionDataPoint()
            {
                Type = type,
                GeometryType = geometryType,
                Latitude = lat,
                Longitude = lon,
                GeoTileIdShort = geoTileIdShort,
                Count = count,
                AddressGuid = (GUID) addressGuid,
                SourceGuid = (GUID) sourceGuid,
                SourceObjectTypeName = sourceObjectType
            };

        }

        public override bool CanConvert(Type type)
        {
            return type == typeof(GeoSessionDataPoint);
        }
    }
}
