/*
 * Converts GUID to and from a JSON string: writing uses the GUID's ToString, and reading takes the
 * reader's current value as text and hands it to GUID.Parse.
 */
using System;
using Newtonsoft.Json;

namespace LorleRix.DomainEntity.EntityConverter
{
    public class GuidConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((GUID) value).ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jValue = reader.Value;
            var guidStr = jValue?.ToString();
            return GUID.Parse(guidStr);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(GUID);
        }
    }
}
