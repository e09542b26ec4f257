/*
 * Writes a ServerSupportedLanguage as a JSON object with Key and DisplayValue properties and
 * rebuilds it from that shape on read. ReadJson loads the whole object into a JObject with the
 * base class's LoadSettings, then ConvertFromJObject reads the two properties by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    public sealed class ServerSupportedLanguageConverter : EntityConverter<ServerSupportedLanguage>
    {
        protected override void WriteJson(JsonWriter writer, ServerSupportedLanguage entity, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            // The property names here must match the ones ConvertFromJObject reads.
            writer.WritePropertyName("Key");
            // Going through the serializer writes a null Key as JSON null rather than leaving the
            // property out.
            serializer.Serialize(writer, entity.Key);
            writer.WritePropertyName("DisplayValue");
            serializer.Serialize(writer, entity.DisplayValue);
            writer.WriteEndObject();
        }

        protected override ServerSupportedLanguage ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            // Loading the whole object consumes it from the reader, so extra properties are
            // skipped without error.
            JObject jObject = JObject.Load(reader, LoadSettings);
            return ConvertFromJObject(jObject);
        }

        private ServerSupportedLanguage ConvertFromJObject(JObject jObject)
        {
            // A missing key or display value is passed on as null.
            string key = jObject.Value<string>("Key");
            string dispplayValue = jObject.Value<string>("DisplayValue");
            return new ServerSupportedLanguage(key, dispplayValue);
        }
    }
}
