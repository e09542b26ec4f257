/*
 * Base Json.NET converter for record objects. Writing emits objectType, a fields object and
 * whatever a subclass adds. Reading loads a JObject and picks a layout helper from its shape. It
 * then lets the subclass create the object, copies every field after converting its JSON type,
 * lets the subclass fill extra properties and finally sets the favorite state. The Helper field is
 * assigned at the start of each read and used by FillFields, so field reading must happen after
 * XrmObjectFromJObject sets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.EntityConverter.Helpers.XrmObject;
using LorleRix.DomainEntity;

namespace LorleRix.DomainEntity.EntityConverter
{
    public abstract class XrmObjectConverterBase<T> : JsonConverter where T : IXrmObject
    {
        private readonly XrmObjectConverterHelperFactory _helperFactory = new XrmObjectConverterHelperFactory();
        protected IXrmObjectConverterHelper Helper;
        /// <summary>
        /// Used only for DateTime field values, which are converted to UTC first and then written
        /// with milliseconds and a literal Z suffix.
        /// </summary>
        private readonly JsonSerializerSettings _dateTimeConverterSettings = new JsonSerializerSettings { DateFormatString = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fff'Z'" };

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var xrmObject = (T)value;

            writer.WriteStartObject();

            SerializeObjectTypeName(writer, xrmObject, serializer);
            SerializeFields(writer, xrmObject, serializer);
            SerializeAdditionalProperties(writer, xrmObject, serializer);

            writer.WriteEndObject();
        }

        protected virtual void SerializeAdditionalProperties(JsonWriter writer, T xrmObject, JsonSerializer serializer)
        {
        }

        protected static void SerializeObjectTypeName(JsonWriter writer, T xrmObject, JsonSerializer serializer)
        {
            writer.WritePropertyName("objectType");
            serializer.Serialize(writer, xrmObject.ObjectTypeName.ToString());
        }

        protected void SerializeFields(JsonWriter writer, T xrmObject, JsonSerializer serializer)
        {
            writer.WritePropertyName("fields");
            writer.WriteStartObject();

            foreach (KeyValuePair<FieldName, object> fieldNameValue in xrmObject.Fields)
            {
                writer.WritePropertyName((string)fieldNameValue.Key);

                if (fieldNameValue.Value is DateTime)
                {
                    DateTime value = ((DateTime)fieldNameValue.Value).ToUniversalTime();
                    // SerializeObject returns an already quoted JSON string, so it is written raw
                    // to avoid quoting it twice.
                    writer.WriteRawValue(JsonConvert.SerializeObject(value, _dateTimeConverterSettings));
                }
                else if (fieldNameValue.Value is ArrayFieldValueList)
                {
                    // Array fields are written item by item, and WriteArrayItem recurses so that
                    // nested lists become nested JSON arrays.
                    writer.WriteStartArray();
                    foreach (object item in (ArrayFieldValueList)fieldNameValue.Value)
                    {
                        WriteArrayItem(writer, item);
                    }
                    writer.WriteEndArray();
                }
                else
                {
                    serializer.Serialize(writer, fieldNameValue.Value);
                }
            }

            writer.WriteEndObject();
        }

        private static void WriteArrayItem(JsonWriter writer, object item)
        {
            if (item is ArrayFieldValueList)
            {
                writer.WriteStartArray();
                foreach (object nested in (ArrayFieldValueList)item)
                {
                    WriteArrayItem(writer, nested);
                }
                writer.WriteEndArray();
            }
            else
            {
                // Items are written with WriteValue rather than the serializer, so custom
                // converters are not applied to array contents.
                writer.WriteValue(item);
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jObject = JObject.Load(reader);
            return XrmObjectFromJObject(jObject);
        }

        public virtual T XrmObjectFromJObject(JObject jObject)
        {
            // Must run before FillFields, which reads field data through this helper; a record
            // without fields gets the flat custom query helper.
            Helper = _helperFactory.CreateHelper(jObject);

            T xrmObject = CreateXrmObject(jObject);
            FillFields(jObject, xrmObject);
            FillAdditionalProperties(jObject, xrmObject);

            // A missing isFavorite key reads as false, giving state 0. This runs after
            // FillAdditionalProperties and replaces any state a subclass set there.
            int favoriteState = jObject.Value<bool>("isFavorite") ? 1 : 0;
            xrmObject.FavoriteState = (FavorizationState)favoriteState;

            return xrmObject;
        }

        protected abstract T CreateXrmObject(JObject jObject);

        protected virtual void FillAdditionalProperties(JObject jObject, T xrmObject)
        {
        }

        protected virtual void FillFields(JObject jObject, T xrmObject)
        {
            var containsFields = Helper.GetJObjectContainsFields(jObject);
            foreach (var item in containsFields)
            {
                // A key such as "TABLE.NAME" becomes "NAME". "A.NAME" and "B.NAME" would both
                // reach SetField under NAME, in object order.
                var name = StripTableNamePrefix(item.Key);
                var value = ReadJsonFieldValue(item.Value);

                xrmObject.SetField((FieldName)name, value);
            }
        }

        private object ReadJsonFieldValue(JToken valueToken)
        {
            if (valueToken == null)
            {
                return null;
            }

            // Maps JSON token types to CLR values: booleans, strings, floats as decimal, dates as
            // local DateTime, and arrays recursively as ArrayFieldValueList. Null and any other
            // token type give null.
            switch (valueToken.Type)
            {
                case JTokenType.Boolean:
                    return valueToken.Value<bool>();
                case JTokenType.Date:
                    return GetLocalDateTime(valueToken);
                case JTokenType.Float:
                    return valueToken.Value<decimal>();
                case JTokenType.Integer:
                    // Example: 42 fits and is returned as int, while 3000000000 exceeds the int
                    // maximum of 2147483647, so Value<int> overflows and the value is returned as
                    // decimal.
                    try
                    {
                        return valueToken.Value<int>();
                    }
                    catch (OverflowException)
                    {
                        return valueToken.Value<decimal>();
                    }
                case JTokenType.String:
                    return valueToken.Value<string>();
                case JTokenType.Array:
                    return new ArrayFieldValueList(((JArray)valueToken).Select(ReadJsonFieldValue));
                default:
                    return null;
            }
        }

        private static string StripTableNamePrefix(string name)
        {
            string strippedName = name;

            if (strippedName.Contains("."))
            {
                strippedName = strippedName.Substring(strippedName.LastIndexOf('.') + 1);
            }
            return strippedName;
        }

        private static DateTime GetLocalDateTime(JToken valueToken)
        {
            // The conversion to DateTimeOffset treats Utc values as offset zero and Local or
            // Unspecified values as local time. LocalDateTime then expresses that instant in the
            // machine's time zone.
            var dateTime = (DateTimeOffset)valueToken.Value<DateTime>();
            return dateTime.LocalDateTime;
        }

        public override bool CanConvert(Type objectType)
        {
            // Matches the exact type argument only, not derived or implementing types.
            return objectType == typeof(T);
        }
    }
}
