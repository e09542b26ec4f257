/*
 * Converts PossibleValues to and from a JSON array of objects that each hold "GGUID",
 * "displayName" and an optional "displayID". Writing takes the database and display values from
 * each IPossibleValue. Reading builds a PossibleValue from each object entry.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace LorleRix.DomainEntity.EntityConverter {
  /// <summary>
  /// A subclass of <see cref="JsonConverter"/>, responsible for converting a <see cref="PossibleValues"/> object to and from JSON.
  /// </summary>
  public sealed class PossibleValuesConverter : JsonConverter {
    /// <summary>
    /// Call <see cref="JsonConverter.WriteJson" />.
    /// </summary>
    /// <param name="writer"></param>
    /// <param name="value"></param>
    /// <param name="serializer"></param>
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
      PossibleValues possibleValues = (PossibleValues)value;
      writer.WriteStartArray();
      foreach (IPossibleValue possibleValue in possibleValues) {
        writer.WriteStartObject();
        writer.WritePropertyName("GGUID");
        // Both values are written untyped as object, so their JSON type follows whatever runtime
        // value the possible value holds.
        writer.WriteValue(possibleValue.GetDatabaseValue<object>());
        writer.WritePropertyName("displayName");
        writer.WriteValue(possibleValue.GetDisplayValue<object>());
        // An empty or null DisplayId is left out, and reading a missing displayID gives null, so
        // an empty id reads back as null.
        if(!string.IsNullOrEmpty(possibleValue.DisplayId))
        {
          writer.WritePropertyName("displayID");
          writer.WriteValue(possibleValue.DisplayId);
        }
        writer.WriteEndObject();
      }
      writer.WriteEndArray();
    }

    /// <summary>
    /// Call <see cref="JsonConverter.ReadJson" />.
    /// </summary>
    /// <param name="reader"></param>
    /// <param name="objectType"></param>
    /// <param name="existingValue"></param>
    /// <param name="serializer"></param>
    /// <returns>Returns created <see cref="PossibleValues"/>.</returns>
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
      PossibleValues result = new PossibleValues();
      JArray jArray = JArray.Load(reader);

      foreach (JToken jToken in jArray) {
        // Entries that are not objects are skipped without error.
        if (jToken.Type == JTokenType.Object) {
          // Only the GGUID key is matched case-insensitively, while displayName and displayID must
          // match exactly. A missing GGUID gives a null guid.
          string guid = ((JObject)jToken).GetValue("GGUID", StringComparison.OrdinalIgnoreCase)?.ToString();
          // A missing displayName becomes an empty string, while a missing displayID stays null.
          string name = (jToken["displayName"])?.ToString() ?? string.Empty;
          var id = jToken["displayID"]?.Value<string>();
          PossibleValue possibleValue = new PossibleValue(guid, name, id, null);
          result.Add(possibleValue);
        }
      }

      return new PossibleValues(result);
    }

    public override bool CanConvert(Type objectType) {
      return objectType == typeof(PossibleValues);
    }
  }
}
