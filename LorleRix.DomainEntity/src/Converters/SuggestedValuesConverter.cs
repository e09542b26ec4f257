/*
 * Writes suggested values as a JSON array of objects, each with "value" and an optional
 * "rawValue". Reading accepts either such an array or a single suggestion. A suggestion can be a
 * plain number or string, or an object with "value" and an optional "rawValue". Anything whose
 * value is not a number or a string is dropped, so the result can hold fewer items than the input.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace LorleRix.DomainEntity.Converters
{
    public sealed class SuggestedValuesConverter : EntityConverter<SuggestedValues>
    {
        protected override void WriteJson(JsonWriter writer, SuggestedValues entity, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            foreach (PossibleValue suggestedValue in entity)
            {
                object value = suggestedValue.GetDatabaseValue<object>();
                // Values whose database value is null are skipped, so the written array can be
                // shorter than the collection.
                if (value == null)
                {
                    continue;
                }
                writer.WriteStartObject();
                writer.WritePropertyName("value");
                writer.WriteValue(value);
                if (suggestedValue.HasDatabaseLanguageValue)
                {
                    writer.WritePropertyName("rawValue");
                    writer.WriteValue(suggestedValue.GetDatabaseLanguageValue<object>());
                }
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }

        protected override SuggestedValues ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var result = new SuggestedValues();
            // A non-array token such as 5 or "x" is read as one suggestion, giving a result with
            // one value, or none if the value is dropped.
            if (reader.TokenType != JsonToken.StartArray)
            {
                JToken singleSuggestionToken = JToken.Load(reader, LoadSettings);
                AddSuggestion(result, singleSuggestionToken);
                return result;
            }
            
            JArray suggestionsArray = JArray.Load(reader, LoadSettings);
            foreach (JToken suggestionToken in suggestionsArray)
            {
                AddSuggestion(result, suggestionToken);
            }
            return result;
        }

        private void AddSuggestion(SuggestedValues suggestedValues, JToken token)
        {
            // Object tokens take the value/rawValue path. Any other token, including a nested
            // array, is treated as a bare value, and GetTokenValue turns non-scalars into null.
            if (token.Type == JTokenType.Object)
            {
                AddSuggestionValueWithRawValue(suggestedValues, token);
                return;
            }

            AddSuggestionValue(suggestedValues, token);
        }

        private void AddSuggestionValueWithRawValue(SuggestedValues suggestedValues, JToken token)
        {
            object value = GetTokenValue(token["value"]);
            object rawValue = GetTokenValue(token["rawValue"]);
            if (value == null)
            {
                return;
            }
            // Only "value" is required, and a missing or non-scalar rawValue is stored as null.
            suggestedValues.Add(new PossibleValue(value, null, null, rawValue));
        }

        private void AddSuggestionValue(SuggestedValues suggestedValues, JToken token)
        {
            object value = GetTokenValue(token);
            if (value == null)
            {
                return;
            }
            suggestedValues.Add(new PossibleValue(value, null, null, null));
        }

        /// <summary>
        /// Only Float, Integer and String tokens map to a value, for example 2.5 becomes decimal
        /// 2.5 and 3 becomes int 3. Booleans, nulls, containers and a missing token all give null.
        /// </summary>
        private object GetTokenValue(JToken token)
        {
            switch (token?.Type)
            {
                case JTokenType.Float:
                    return token.Value<decimal>();
                case JTokenType.Integer:
                    return token.Value<int>();
                case JTokenType.String:
                    return token.Value<string>();
            }

            return null;
        }
    }
}
