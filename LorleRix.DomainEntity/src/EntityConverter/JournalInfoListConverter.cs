/*
 * Reads a JournalInfoList from an object whose OBJECTS array holds the journal entries, converting
 * each one with a single shared JournalInfoConverter; writing throws.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter
{
    public class JournalInfoListConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var journalInfoList = new JournalInfoList();
            var converter = new JournalInfoConverter();
            var jObject = JObject.Load(reader);
            // OBJECTS must be present, and each element must be an object, since the element is
            // cast to JObject before conversion.
            foreach (var journalInfoJObject in jObject["OBJECTS"])
                journalInfoList.Add(converter.ConvertFromJObject((JObject) journalInfoJObject));
            return journalInfoList;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(JournalInfoList);
        }
    }
}
