/*
 * Converts SuggestedTypes to and from a JSON array. Each entry holds a "value", an optional
 * "rawValue" and a "suggestedStatuses" array of value/rawValue objects. ReadJson hands an iterator
 * to the SuggestedTypes constructor, which yields one SuggestedType per entry, with that entry's
 * statuses wrapped in a PossibleValues. WriteJson walks the same shape in the other direction.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace LorleRix.DomainEntity.EntityConverter
{
    /// <summary>
    /// Handles (de-)serialization of <see cref="SuggestedTypes"/> objects.
    /// </summary>
    public sealed class SuggestedTypesConverter : JsonConverter
    {
		/// <internalRef/>
		/// <seealso cref="JsonConverter.WriteJson"/>
		public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
		{
			var suggestedTypes = (SuggestedTypes)value!;
            writer.WriteStartArray();

            foreach (var suggestedType in suggestedTypes)
			{
				string valueFromDb = suggestedType.GetDatabaseValue<string>()!;
				// A type whose database value is null or empty is skipped along with all its
				// statuses, so it does not survive a write and read.
				if (string.IsNullOrEmpty(valueFromDb))
				{
					continue;
				}

				writer.WriteStartObject();
				writer.WritePropertyName("value");
				writer.WriteValue(valueFromDb);

				// "rawValue" is written only when a language value exists. Reading turns a missing
				// or empty "rawValue" into null, so the two sides agree.
				if (suggestedType.HasDatabaseLanguageValue)
				{
					writer.WritePropertyName("rawValue");
					var databaseLanguageValue = suggestedType.GetDatabaseLanguageValue<string>();
					writer.WriteValue(databaseLanguageValue);
				}

				writer.WritePropertyName("suggestedStatuses");
				writer.WriteStartArray();

				// Statuses are written even when their value is empty, but on reading, such an
				// entry ends that type's status list.
				foreach (var status in suggestedType.Statuses)
				{
					writer.WriteStartObject();
					writer.WritePropertyName("value");
					writer.WriteValue(status.GetDatabaseValue<string>());

					if (status.HasDatabaseLanguageValue)
					{
						writer.WritePropertyName("rawValue");
						string databaseLanguageValue = status.GetDatabaseLanguageValue<string>()!;
						writer.WriteValue(databaseLanguageValue);
					}

					writer.WriteEndObject();
				}

				writer.WriteEndArray();
				writer.WriteEndObject();
			}

			writer.WriteEndArray();
		}

		/// <internalRef/>
		/// <seealso cref="JsonConverter.ReadJson"/>
		public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
		{
			return new SuggestedTypes(this.ReadSuggestedTypes(reader));
		}

		/// <summary>
		/// Being an iterator, this method does not call JArray.Load until the sequence is first
		/// enumerated, so the reader must still be positioned at the array at that moment.
		/// </summary>
		private IEnumerable<SuggestedType> ReadSuggestedTypes(JsonReader reader)
		{
			var jArray = JArray.Load(reader);
			foreach (var subToken in jArray)
			{
				string suggestedTypeFromSapDatabase = subToken["value"]!.Value<string>();
				string? suggestedTypeFromSapLanguageDatabase = subToken["rawValue"]?.Value<string>();
				var suggestedStatusesArray = subToken["suggestedStatuses"]!.Value<JArray>();
				var suggestedValues = new PossibleValues(this.ReadSuggestedStatuses(suggestedStatusesArray!));
				// An empty "rawValue" is treated like a missing one and passed on as null.
				if (string.IsNullOrEmpty(suggestedTypeFromSapLanguageDatabase))
				{
					yield return new SuggestedType(suggestedTypeFromSapDatabase, null, suggestedValues);
				}
				else
				{
					yield return new SuggestedType(suggestedTypeFromSapDatabase, suggestedTypeFromSapLanguageDatabase, suggestedValues);
				}
			}
		}

		private IEnumerable<PossibleValue> ReadSuggestedStatuses(JArray suggestedStatusesArray)
		{
			foreach (var statusToken in suggestedStatusesArray)
			{
				// A missing or empty status value stops the loop, and later statuses in the same
				// array are dropped. For example, [{"value":"A"},{"value":""},{"value":"B"}]
				// yields only A.
				string? valueFromDatabase = statusToken["value"]?.Value<string>();
				if (string.IsNullOrEmpty(valueFromDatabase))
				{
					break;
				}

				string? valueFromLanguageDatabase = statusToken["rawValue"]?.Value<string>();
				// Same normalization as for types: an empty language value becomes null.
				if (string.IsNullOrEmpty(valueFromLanguageDatabase))
				{
					yield return new PossibleValue(valueFromDatabase!, null, null, null);
				}
				else
				{
					yield return new PossibleValue(valueFromDatabase!, null, null, valueFromLanguageDatabase);
				}
			}
		}

		/// <internalRef/>
		/// <seealso cref="JsonConverter.CanConvert"/>
		public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(SuggestedTypes);
        }
    }
}
