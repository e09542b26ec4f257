/*
 * Reads a GeoSessionDataList from either a bare JSON array of features or an object holding them
 * under features. Each element is deserialized as a GeoSessionDataPoint through the given
 * serializer, and writing throws.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Maps;

namespace LorleRix.DomainEntity.EntityConverter
{
    public class GeoSessionDataPointListConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var list = new GeoSessionDataList();

            // Any token other than StartArray is loaded as an object, so a JSON null or a scalar
            // fails in JObject.Load.
            if (reader.TokenType == JsonToken.StartArray)
            {
                var jArray = JArray.Load(reader);
                list.AddRange(jArray.Select(feature => feature.ToObject<GeoSessionDataPoint>(serializer)));
            }
            else
            {
                var jObject = JObject.Load(reader);
                var featuresToken = jObject["features"];
                // A missing or empty features member returns the list still empty.
                if (featuresToken == null || !featuresToken.Any())
                {
                    return list;
                }
                list.AddRange(featuresToken.Select(feature => feature.ToObject<GeoSessionDataPoint>(serializer)));
            }

            return list;
        }

        public override bool CanConvert(Type type)
        {
            return type == typeof(GeoSessionDataList);
        }
    }
}
