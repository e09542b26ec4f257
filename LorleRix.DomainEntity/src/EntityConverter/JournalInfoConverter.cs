/*
 * Reads a JournalInfo from an object with GGUID and ETAG members; writing throws
 * NotSupportedException.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter
{
    public class JournalInfoConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);
            return ConvertFromJObject(jObject);
        }

        /// <summary>
        /// Public so that JournalInfoListConverter can convert each already-loaded element without
        /// a reader.
        /// </summary>
        public JournalInfo ConvertFromJObject(JObject jObject)
        {
            var gguid = new GUID(jObject["GGUID"].Value<string>());
            // Both members are required. Surrounding double-quote characters are stripped from the
            // ETag, so abc wrapped in quotes becomes abc.
            var etag = jObject["ETAG"].Value<string>().Trim('"');
            return new JournalInfo(gguid, etag);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(JournalInfo);
        }
    }
}
