using System;
using Newtonsoft.Json;

namespace LorleRix.DomainEntity.Converters
{
    public class UpperCaseStringConverter<T> : EntityConverter<T> where T : UpperCaseString
    {
        protected override void WriteJson(JsonWriter writer, T entity, JsonSerializer serializer)
        {
            writer.WriteValue(entity?.ToString());
        }

        protected override T ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            // A JSON null gives a null T.
            if (reader.Value == null)
            {
                return default(T);
            }
            // T needs a constructor that takes one string, which is called by reflection with the
            // read value's text.
            return (T)Activator.CreateInstance(typeof(T), reader.Value.ToString());
        }
    }
}
