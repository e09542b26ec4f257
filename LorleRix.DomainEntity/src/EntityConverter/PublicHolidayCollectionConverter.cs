/*
 * Converts a collection of public holidays to and from a JSON array in which each entry is an
 * object with a Name and a Date. Writing walks the collection in its enumeration order. Reading
 * loads the whole array first, builds one holiday per element and wraps the resulting list in a
 * new collection.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter
{
    public class PublicHolidayCollectionConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var publicHoliday = (PublicHolidayCollection)value;
            writer.WriteStartArray();
            foreach (var publicHolidayEntity in publicHoliday)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("Name");
                writer.WriteValue(publicHolidayEntity.Name);
                writer.WritePropertyName("Date");
                writer.WriteValue(publicHolidayEntity.Date);
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            // The whole token is loaded up front, so the incoming JSON must be an array. Each
            // element is then cast to an object, and an element that is not an object throws.
            var jarray = JArray.Load(reader);
            var list = new List<PublicHoliday>();

            foreach (var token in jarray)
            {
                list.Add(ConvertFromJObject((JObject) token));
            }

            return new PublicHolidayCollection(list);
        }

        private PublicHoliday ConvertFromJObject(JObject jObject)
        {
            var name = jObject["Name"]?.Value<string>();
            // Name may be absent and then becomes null, but Date is required, so an entry without
            // Date fails here.
            var date = jObject["Date"].Value<DateTime>();
            return new PublicHoliday(name, date);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(PublicHoliday);
        }
    }
}
