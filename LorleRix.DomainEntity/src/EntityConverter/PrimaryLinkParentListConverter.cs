using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity;

namespace LorleRix.DomainEntity.EntityConverter {
  /// <summary>
  /// A subclass of <see cref="JsonConverter"/>, responsible for converting a <see cref="PrimaryLinkParentList"/> object to and from JSON.
  /// </summary>
  public class PrimaryLinkParentListConverter : JsonConverter {
    /// <summary>
    /// Call <see cref="JsonConverter.WriteJson" />.
    /// </summary>
    /// <param name="writer"></param>
    /// <param name="value"></param>
    /// <param name="serializer"></param>
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
      PrimaryLinkParentList parents = value as PrimaryLinkParentList;
      writer.WriteStartArray();
      // A null parent still produces an object with null values, which the reader cannot parse
      // back because it requires gguid and objectType.
      foreach (var parent in parents) {
        writer.WriteStartObject();
        writer.WritePropertyName("gguid");
        serializer.Serialize(writer, parent?.Guid);
        writer.WritePropertyName("objectType");
        serializer.Serialize(writer, parent?.ObjectTypeName);
        writer.WritePropertyName("caption");
        serializer.Serialize(writer, parent?.Caption);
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
    /// <returns>Returns created <see cref="PrimaryLinkParentList"/>.</returns>
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
      PrimaryLinkParentList result = new PrimaryLinkParentList();
      JArray jArray = JArray.Load(reader);
      foreach (JToken jToken in jArray) {
        // Every entry must be an object, otherwise the cast throws. Only caption is optional.
        result.Add(ConvertFromJObject((JObject)jToken));
      }

      return result;
    }

    private PrimaryLinkParent ConvertFromJObject(JObject jObject) {
      GUID guid = new GUID(jObject["gguid"].Value<string>());
      ObjectTypeName objectType = new ObjectTypeName(jObject["objectType"].Value<string>());
      string caption = jObject["caption"]?.Value<string>();

      return new PrimaryLinkParent(objectType, guid, caption);
    }

    public override bool CanConvert(Type objectType) {
      return objectType == typeof(PrimaryLinkParentList);
    }
  }
}
