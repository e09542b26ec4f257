/*
 * Converts a server-supported language to and from a flat JSON object with Key and DisplayValue,
 * both written through the serializer and read back as strings.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter
{
    public sealed class ServerSupportedLanguageConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var serverSupportedLanguage = (ServerSupportedLanguage) value;

            writer.WriteStartObject();
            writer.WritePropertyName("Key");
            // Because the value is written through the serializer, a null Key is emitted as JSON
            // null rather than skipped.
            serializer.Serialize(writer, serverSupportedLanguage.Key);
            writer.WritePropertyName("DisplayValue");
            serializer.Serialize(writer, serverSupportedLanguage.DisplayValue);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);

            return ConvertFromJObject(jObject);
        }

        private ServerSupportedLanguage ConvertFromJObject(JObject jObject)
        {
            // A missing Key or DisplayValue reads as null and is passed to the constructor
            // unchanged.
            var key = jObject.Value<string>("Key");
            var displayValue = jObject.Value<string>("DisplayValue");

            return new ServerSupportedLanguage(key, displayValue);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ServerSupportedLanguage);
        }
    }
}
