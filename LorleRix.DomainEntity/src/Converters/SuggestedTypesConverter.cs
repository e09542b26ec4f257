/*
 * Serializes suggested types as a JSON array of objects. Each object has "value", an optional
 * "rawValue", optional "mandatoryFields" and a "suggestedStatuses" array whose entries use the
 * same three properties. Reading first gathers the entries into RawSuggestedType records keyed by
 * value, so several entries for one type are merged. SuggestedType objects are then built from
 * those records. Writing skips types with an empty database value, and reading skips statuses that
 * have no value.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace LorleRix.DomainEntity.Converters
{
    public sealed class SuggestedTypesConverter : EntityConverter<SuggestedTypes>
    {
        /// <summary>
        /// A mutable accumulator for one type value while the array is read. Its statuses and
        /// mandatory fields grow each time a duplicate entry is merged in.
        /// </summary>
        private class RawSuggestedType
        {
            public string Value { get; set; }
            public string RawValue { get; set; }
            public IEnumerable<FieldName> MandatoryFields { get; set; }
            public IEnumerable<SuggestedStatus> Statuses { get; set; }
        }

        protected override void WriteJson(JsonWriter writer, SuggestedTypes entity, JsonSerializer serializer)
        {
            WriteSuggestedTypes(writer, entity);
        }

        private static void WriteSuggestedTypes(JsonWriter writer, SuggestedTypes suggestedTypes)
        {
            writer.WriteStartArray();
            foreach (SuggestedType type in suggestedTypes)
            {
                // A type whose database value is null or empty is left out completely and cannot
                // be read back.
                if (!string.IsNullOrEmpty(type.GetDatabaseValue<string>()))
                {
                    WriteSuggestedType(writer, type);
                }
            }
            writer.WriteEndArray();
        }

        private static void WriteSuggestedType(JsonWriter writer, SuggestedType suggestedType)
        {
            writer.WriteStartObject();
            WriteSuggestionValue(writer, suggestedType);
            WriteSuggestionRawValue(writer, suggestedType);
            // A null MandatoryFields leaves the property out, while an empty collection writes
            // "mandatoryFields": [].
            WriteMandatoryFields(writer, suggestedType.MandatoryFields);
            WriteSuggestedStatuses(writer, suggestedType);
            writer.WriteEndObject();
        }

        private static void WriteSuggestedStatuses(JsonWriter writer, SuggestedType suggestedType)
        {
            writer.WritePropertyName("suggestedStatuses");
            // The "suggestedStatuses" array is always written, even when it is empty, which
            // matches the reader's expectation that the property exists.
            writer.WriteStartArray();
            foreach (SuggestedStatus status in suggestedType.Statuses)
            {
                WriteSuggestedStatus(writer, status);
            }
            writer.WriteEndArray();
        }

        private static void WriteSuggestedStatus(JsonWriter writer, SuggestedStatus suggestedStatus)
        {
            writer.WriteStartObject();
            WriteSuggestionValue(writer, suggestedStatus);
            WriteSuggestionRawValue(writer, suggestedStatus);
            WriteMandatoryFields(writer, suggestedStatus.MandatoryFields);
            writer.WriteEndObject();
        }

        private static void WriteSuggestionValue(JsonWriter writer, IPossibleValue possibleValue)
        {
            writer.WritePropertyName("value");
            writer.WriteValue(possibleValue.GetDatabaseValue<string>());
        }

        private static void WriteSuggestionRawValue(JsonWriter writer, IPossibleValue possibleValue)
        {
            // "rawValue" is written only when a database language value is present. Otherwise the
            // reader sees it as missing and stores null.
            if (!possibleValue.HasDatabaseLanguageValue)
            {
                return;
            }
            writer.WritePropertyName("rawValue");
            string databaseLanguageValue = possibleValue.GetDatabaseLanguageValue<string>();
            writer.WriteValue(databaseLanguageValue);
        }

        private static void WriteMandatoryFields(JsonWriter writer, IEnumerable<FieldName> mandatoryFields)
        {
            if (mandatoryFields == null)
            {
                return;
            }
            writer.WritePropertyName("mandatoryFields");
            writer.WriteStartArray();
            foreach (FieldName field in mandatoryFields)
            {
                writer.WriteValue((string)field);
            }
            writer.WriteEndArray();
        }

        protected override SuggestedTypes ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            // Mandatory fields are copied to an array here, and null stays null. Statuses are
            // passed on as the lazy sequence built by Combine.
            return new SuggestedTypes(ReadSuggestedTypes(reader).Select(type => new SuggestedType(
                type.Value,
                type.RawValue,
                type.Statuses,
                type.MandatoryFields?.ToArray())));
        }

        private IEnumerable<RawSuggestedType> ReadSuggestedTypes(JsonReader reader)
        {
            JArray suggestedTypesArray = JArray.Load(reader, LoadSettings);
            // Keying by value merges duplicates. For example, two entries with value "A" carrying
            // statuses [S1] and [S2] produce one type with S1 and S2. Every entry is expected to
            // have "value" and "suggestedStatuses".
            var types = new Dictionary<string, RawSuggestedType>();
            foreach (JToken typeObject in suggestedTypesArray)
            {
                string value = typeObject["value"].Value<string>();
                if (!types.TryGetValue(value, out RawSuggestedType type))
                {
                    type = new RawSuggestedType { Value = value };
                }
                ReadSuggestedType(typeObject, type);
                types[value] = type;
            }
            return types.Values;
        }

        private void ReadSuggestedType(JToken typeObject, RawSuggestedType rawType)
        {
            // RawValue is overwritten on each merge, so the last duplicate wins, even with null
            // when that entry has no rawValue.
            rawType.RawValue = typeObject["rawValue"]?.Value<string>();
            IEnumerable<SuggestedStatus> readSuggestedStatuses =
                ReadSuggestedStatuses(typeObject["suggestedStatuses"].Value<JArray>());
            rawType.Statuses = Combine(rawType.Statuses, readSuggestedStatuses);
            FieldName[] readMandatoryFields = ReadMandatoryFields(typeObject["mandatoryFields"]?.Value<JArray>());
            rawType.MandatoryFields = Combine(rawType.MandatoryFields, readMandatoryFields);
        }

        private IEnumerable<T> Combine<T>(IEnumerable<T> left, IEnumerable<T> right)
        {
            if (left != null && right != null)
            {
                // Union drops duplicates by the element type's equality and is evaluated lazily.
                // Repeated merges therefore stack up as nested unions that run when enumerated.
                return left.Union(right);
            }

            // When one side is null, the other side is returned as it is. When both are null, the
            // result is null, which keeps "mandatoryFields" out of the output later.
            return left ?? right;
        }

        /// <summary>
        /// This is an iterator, so the statuses are parsed only when the combined sequence is
        /// enumerated, and again each time it is enumerated.
        /// </summary>
        private IEnumerable<SuggestedStatus> ReadSuggestedStatuses(JArray suggestedStatusesArray)
        {
            foreach (JToken statusJson in suggestedStatusesArray)
            {
                string statusValue = statusJson["value"]?.Value<string>();
                if (string.IsNullOrEmpty(statusValue))
                {
                    continue;
                }
                string rawValue = statusJson["rawValue"]?.Value<string>();
                FieldName[] fields = ReadMandatoryFields(statusJson["mandatoryFields"]?.Value<JArray>());
                yield return new SuggestedStatus(statusValue, rawValue, fields);
            }
        }

        private FieldName[] ReadMandatoryFields(JArray fields)
        {
            // A missing array yields null rather than an empty array, so "no property" stays
            // distinct from [].
            return fields?.Select(field => new FieldName(field.Value<string>())).ToArray();
        }
    }
}
