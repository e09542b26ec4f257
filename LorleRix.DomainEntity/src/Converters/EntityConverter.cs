using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    /// <summary>
    /// Settings shared by all entity converters.
    /// </summary>
    public static class EntityConverter
    {
        public static JsonLoadSettings LoadSettings { get; } = new JsonLoadSettings { LineInfoHandling = LineInfoHandling.Ignore };

        /// <summary>
        /// Dates are written in UTC with millisecond precision and a literal Z suffix.
        /// </summary>
        public static JsonSerializerSettings DateTimeSerializerSettings { get; } = new JsonSerializerSettings { DateFormatString = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fff'Z'" };
    }

    /// <summary>
    /// Typed base of the entity converters: subclasses read and write one T.
    /// </summary>
    public abstract class EntityConverter<T> : JsonConverter
    {
        protected static JsonLoadSettings LoadSettings => EntityConverter.LoadSettings;

        protected static JsonSerializerSettings DateTimeSerializerSettings => EntityConverter.DateTimeSerializerSettings;

        /// <summary>
        /// Converters that only read leave this as it is; writing then is not supported.
        /// </summary>
        protected virtual void WriteJson(JsonWriter writer, T entity, JsonSerializer serializer)
        {
            throw new NotSupportedException(GetType().Name + " only reads " + typeof(T).Name + ".");
        }

        protected abstract T ReadJson(JsonReader reader, JsonSerializer serializer);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            WriteJson(writer, (T)value, serializer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return default(T);
            }
            return ReadJson(reader, serializer);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(T) || CanAlsoConvert(objectType);
        }

        /// <summary>
        /// Lets a converter take further types than T itself.
        /// </summary>
        protected virtual bool CanAlsoConvert(Type objectType)
        {
            return false;
        }
    }
}
