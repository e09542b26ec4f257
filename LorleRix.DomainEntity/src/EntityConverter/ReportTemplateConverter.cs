/*
 * Maps a report template to a JSON object with its object type name under objectType and a nested
 * fields object holding KEYWORD and GGUID, and reads the same shape back. The type name and the
 * GUID are written as strings. On read, explicit casts turn those strings back into ObjectTypeName
 * and GUID.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter
{
    public class ReportTemplateConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var reportTemplate = (ReportTemplate) value;
            writer.WriteStartObject();

            writer.WritePropertyName("objectType");
            serializer.Serialize(writer, reportTemplate.ObjectTypeName.ToString());

            writer.WritePropertyName("fields");
            writer.WriteStartObject();

            writer.WritePropertyName("KEYWORD");
            serializer.Serialize(writer, reportTemplate.KeyWord);

            writer.WritePropertyName("GGUID");
            serializer.Serialize(writer, reportTemplate.Guid.ToString());

            writer.WriteEndObject();

            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);

            return ConvertFromJObject(jObject);
        }

        private ReportTemplate ConvertFromJObject(JObject jObject)
        {
            var objectTypeJson = jObject.Value<string>("objectType");
            // The nested fields object must be present: when it is missing, the KEYWORD and GGUID
            // lookups on the next lines run on null and throw.
            var fields = jObject["fields"];
            var keyword = fields.Value<string>("KEYWORD");
            var guidJson = fields.Value<string>("GGUID");
            return new ReportTemplate((ObjectTypeName) objectTypeJson, keyword, (GUID) guidJson);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ReportTemplate);
        }
    }
}
