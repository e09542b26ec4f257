/*
 * Converts SuggestedValues to and from JSON in which each suggestion is either a bare number or
 * string, or an object with "value" and an optional "rawValue". Reading accepts an array of such
 * items or a single item, and AddSuggestion turns each one into a PossibleValue. Items whose value
 * is not a string, integer or float are skipped. Writing always emits the object form.
 */
using System;
using VelreRa.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace LorleRix.DomainEntity.EntityConverter
{
	/// <summary>
	/// Handles (de-)serialization of <see cref="SuggestedValues"/> objects.
	/// </summary>
	/// <internalRef/>
	public sealed class SuggestedValuesConverter : JsonConverter
    {
		/// <internalRef/>
		/// <seealso cref="JsonConverter.WriteJson"/>
		public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
		{
			var suggestedValues = (SuggestedValues)value!;
            writer.WriteStartArray();
			foreach (var suggestedValue in suggestedValues)
			{
				object? valueFromDb = suggestedValue.GetDatabaseValue<object>();
				// A suggestion with no database value is skipped rather than written as null.
				if (valueFromDb == null)
				{
					continue;
				}

				writer.WriteStartObject();
				writer.WritePropertyName("value");
				writer.WriteValue(valueFromDb);

				if (suggestedValue.HasDatabaseLanguageValue)
				{
					writer.WritePropertyName("rawValue");
					var databaseLanguageValue = suggestedValue.GetDatabaseLanguageValue<object>();
					writer.WriteValue(databaseLanguageValue);
				}

				writer.WriteEndObject();
			}

			writer.WriteEndArray();
		}

		/// <internalRef/>
		/// <seealso cref="JsonConverter.ReadJson"/>
		public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
		{
			var suggestedValues = new SuggestedValues();
			// A token that is not an array is taken as a single suggestion, so 5 and [5] both
			// yield one entry.
			if (reader.TokenType != JsonToken.StartArray)
			{
				var value = JToken.Load(reader);
				this.AddSuggestion(suggestedValues, value);
				return suggestedValues;
			}

			var array = JArray.Load(reader);

			foreach (var item in array)
			{
				this.AddSuggestion(suggestedValues, item);
			}

			return suggestedValues;
		}

		private void AddSuggestion(SuggestedValues suggestedValues, JToken token)
		{
			// Object tokens carry "value" and "rawValue"; any other token, including a JSON null,
			// is read as a bare value.
			if (token.Type == JTokenType.Object)
			{
				this.AddSuggestionValueWithRawValue(suggestedValues, token);
			}
			else
			{
				this.AddSuggestionValue(suggestedValues, token);
			}
		}

		private void AddSuggestionValueWithRawValue(SuggestedValues suggestedValues, JToken token)
		{
			var dropDownValue = this.GetTokenValue(token["value"]);
			var dropDownRawValue = this.GetTokenValue(token["rawValue"]);
			// "rawValue" is read before this check but discarded when the value is unusable. For
			// example, {"value":true,"rawValue":"x"} adds nothing because a boolean maps to null.
			if (dropDownValue == null)
			{
				return;
			}

			suggestedValues.Add(new PossibleValue(dropDownValue, null, null, dropDownRawValue));
		}

		private void AddSuggestionValue(SuggestedValues suggestedValues, JToken token)
		{
			var dropDownValue = this.GetTokenValue(token);
			if (dropDownValue == null)
			{
				return;
			}

			suggestedValues.Add(new PossibleValue(dropDownValue, null, null, null));
		}

		/// <summary>
		/// Maps a token to decimal, int or string according to its JSON type; a missing token, JSON
		/// null, boolean, array or object yields null, which callers treat as "skip". For example,
		/// 2.5 becomes 2.5m, 7 becomes 7 and "a" stays "a". Integers are read as int, so a number
		/// beyond the int range fails to convert.
		/// </summary>
		private object? GetTokenValue(JToken? token)
		{
			switch (token?.Type)
			{
				case JTokenType.Float:
					return token.Value<decimal>();
				case JTokenType.Integer:
					return token.Value<int>();
				case JTokenType.String:
					return token.Value<string>();
				default:
					return null;
			}
		}

		/// <internalRef/>
		/// <seealso cref="JsonConverter.CanConvert"/>
		public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(SuggestedValues);
        }
    }
}
