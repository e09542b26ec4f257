using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Converters.Helpers;
using LorleRix.DomainEntity.Converters.Helpers.XrmObject;

namespace LorleRix.DomainEntity.Converters
{
    /// <summary>
    /// Object JSON shape: {"objectType": name, "fields": {...}, extras}. Custom query rows hold
    /// their fields at top level instead.
    /// </summary>
    public abstract class XrmObjectConverterBase<T> : EntityConverter<T> where T : IXrmObject
    {
        private readonly XrmObjectConverterHelperFactory _helperFactory = new XrmObjectConverterHelperFactory();

        /// <summary>
        /// Set on every read, so one converter instance should not read from two threads at once.
        /// </summary>
        protected IXrmObjectConverterHelper Helper;

        #region Implementation of AbstractXrmObjectConverter<T>

        protected abstract T CreateXrmObject(JObject jObject);

        protected override void WriteJson(JsonWriter writer, T entity, JsonSerializer serializer)
        {
            // The order is fixed: type name, then fields, then subclass extras, inside a single
            // object.
            writer.WriteStartObject();
            SerializeObjectTypeName(writer, entity, serializer);
            SerializeFields(writer, entity, serializer);
            SerializeAdditionalProperties(writer, entity, serializer);
            writer.WriteEndObject();
        }

        protected virtual void SerializeAdditionalProperties(JsonWriter writer, T xrmObject, JsonSerializer serializer)
        {
            // Hook for child classes!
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
            foreach (var keyValuePair in xrmObject.Fields)
            {
                writer.WritePropertyName(keyValuePair.Key);
                SerializeFieldValue(writer, serializer, keyValuePair.Value);
            }
            writer.WriteEndObject();            
        }

        private void SerializeFieldValue(JsonWriter writer, JsonSerializer serializer, object fieldValue)
        {
            if (fieldValue is DateTime)
            {
                // Dates are always written as UTC, so a local 10:00 at UTC+2 goes out as 08:00Z.
                var universalTime = ((DateTime)fieldValue).ToUniversalTime();
                // Raw output keeps the date exactly as DateTimeSerializerSettings formats it,
                // whatever the writer's own date settings are.
                writer.WriteRawValue(JsonConvert.SerializeObject(universalTime, DateTimeSerializerSettings));
            }
            else if (fieldValue is ArrayFieldValueList)
            {                
                // Nested lists and dictionaries recurse, so their dates are also written in UTC.
                writer.WriteStartArray();
                foreach (object innerFieldValue in (ArrayFieldValueList)fieldValue)
                {
                    SerializeFieldValue(writer, serializer, innerFieldValue);
                }
                writer.WriteEndArray();
            }
            else if (fieldValue is DictionaryFieldValue)
            {
                writer.WriteStartObject();
                foreach (var keyValuePair in ((DictionaryFieldValue)fieldValue))
                {
                    writer.WritePropertyName(keyValuePair.Key);
                    SerializeFieldValue(writer, serializer, keyValuePair.Value);
                }
                writer.WriteEndObject();
            }
            else
            {
                serializer.Serialize(writer, fieldValue);
            }
        }

        protected override T ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader, LoadSettings);

            return XrmObjectFromJObject(jObject);
        }

        public virtual T XrmObjectFromJObject(JObject jObject)
        {
            // The helper has to be chosen before FillFields, which reads fields through it.
            Helper = _helperFactory.CreateHelper(jObject);

            // CreateXrmObject sees the raw JSON, so subclasses can pick the concrete type from its
            // content.
            var xrmObject = CreateXrmObject(jObject);

            FillFields(jObject, xrmObject);

            FillAdditionalProperties(jObject, xrmObject);

            return xrmObject;
        }

        protected virtual void FillAdditionalProperties(JObject jObject, T xrmObject)
        {
            // Hook for child classes!
        }

        /// <summary>
        /// Iterates over the fields in the JSON object and adds them to xrmObject.
        /// A table name prefix is stripped from the field name unless the prefix names a source type.
        /// E.g., "MS_CONTACT.FNAME" is given as "FNAME" whereas "MS_CONTACTSOURCE.FNAME" keeps its prefix.
        /// </summary>
        /// <param name="jObject"></param>
        /// <param name="xrmObject"></param>
        protected virtual void FillFields(JObject jObject, T xrmObject)
        {
            foreach (var keyValuePair in Helper.GetJObjectContainsFields(jObject))
            {
                // Keys from the JSON are converted to FieldName implicitly before the prefix is
                // stripped.
                var fieldName = StripTableNamePrefix(keyValuePair.Key);

                var fieldValue = ReadJsonFieldValue(keyValuePair.Value);

                xrmObject.SetField(fieldName, fieldValue);
            }
        }

        #region ReadJson helper

        protected object ReadJsonFieldValue(JToken valueToken)
        {
            // A missing token and any type not listed below both become null.
            if (valueToken == null)
            {
                return null;
            }

            switch (valueToken.Type)
            {
                case JTokenType.Boolean:
                    return valueToken.Value<bool>();
                case JTokenType.Date:
                    // The reverse of the UTC write: 08:00Z comes back as 10:00 local at UTC+2.
                    return GetLocalDateTime(valueToken);
                case JTokenType.Float:
                    // Float goes to decimal, so a value outside decimal range would throw rather
                    // than lose precision.
                    return valueToken.Value<decimal>();
                case JTokenType.Integer:
                    // In Javascript there's no integer which is bigger than an int32. So in javascript the datatype "long" doesn't exist. To bypass this I added the decimal-datatype.
                    // Problem is that Json.NET can't explicitly serialize an object properly, which contains an integer.
                    try
                    {
                        // Values within the int range stay int; 3000000000 overflows and becomes
                        // decimal 3000000000.
                        return valueToken.Value<int>();
                    }
                    catch (OverflowException)
                    {
                        return valueToken.Value<decimal>();
                    }
                case JTokenType.String:
                    return valueToken.Value<string>();
                case JTokenType.Object:
                    return ReadJsonObject((JObject)valueToken);
                case JTokenType.Array:
                    // Elements are converted lazily, whenever the list is enumerated.
                    return new ArrayFieldValueList(((JArray)valueToken).Select(ReadJsonFieldValue));
                default:
                    return null;
            }
        }

        private object ReadJsonObject(JObject jObject)
        {
            var keyValuePairs = new Dictionary<string, object>();

            foreach (var keyValuePair in jObject)
            {
                // A duplicate key keeps the last value instead of throwing.
                keyValuePairs[keyValuePair.Key] = ReadJsonFieldValue(keyValuePair.Value);
            }

            return new DictionaryFieldValue(keyValuePairs);
        }

        /// <summary>
        /// Strips the table name prefix from the field name so that "TABLE_NAME.FIELD_NAME" becomes "FIELD_NAME".
        /// When the object-type/table-name is SOURCE the prefix is not stripped, because we cannot be sure that FIELD_NAME is unique within all tables.
        /// E.g., we need "MS_DOORBELL.FNAME" and "MS_CONTACTSOURCE.FACEBOOK.NAME" where "NAME" is used as field name in "FACEBOOK".
        /// This problem appears for converting source objects to non-source objects and vice versa.
        /// </summary>
        /// <param name="fieldName">The name of the field that should be stripped of its</param>
        /// <returns>The field's name without any table name prefixes.</returns>
        protected static string StripTableNamePrefix(FieldName fieldName)
        {
            ObjectTypeName objectTypeName;
            FieldName strippedFieldName;
            // Without a prefix, what comes back depends on ExtractObjectTypeNameAndFieldName.
            fieldName.ExtractObjectTypeNameAndFieldName(out objectTypeName, out strippedFieldName);
            if (objectTypeName.IsSourceType())
            {
                return fieldName;
            }
            // If the object type is not a source-type, we don't need any prefix.
            return strippedFieldName;
        }

        private static DateTime GetLocalDateTime(JToken valueToken)
        {
            // The instance's DateTime is UTC.
            // Previously it got converted to JS-DateTime.
            // Now Json.NET interprets the instance's DateTime in UTC and provides this DateTime as UTC time too, but with the value member Kind set to UTC.
            // With the website time zone css problems got solved.
            DateTimeOffset jsonDateTime = valueToken.Value<DateTime>();
            return jsonDateTime.LocalDateTime;
        }

        #endregion

        #endregion
    }
}
