using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter {
  /// <summary>
  /// A subclass of <see cref="JsonConverter"/>, responsible for converting a <see cref="Metadata"/> object to and from JSON.
  /// </summary>
  public class MetadataConverter : JsonConverter {
    private readonly Converters.SchemaConverter _schemaConverter = new Converters.SchemaConverter();
    private readonly Converters.DataObjectDescriptionConverter _descriptionConverter = new Converters.DataObjectDescriptionConverter();

    /// <summary>
    /// Call <see cref="JsonConverter.WriteJson" />.
    /// </summary>
    /// <param name="writer"></param>
    /// <param name="value"></param>
    /// <param name="serializer"></param>
    /// <exception cref="NotSupportedException"></exception>
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      // Metadata can only be read from JSON. Serializing it through this converter always throws.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Call <see cref="JsonConverter.ReadJson" />.
    /// </summary>
    /// <param name="reader"></param>
    /// <param name="objectType"></param>
    /// <param name="existingValue"></param>
    /// <param name="serializer"></param>
    /// <returns>Returns created <see cref="Metadata"/>.</returns>
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
      Metadata metadata = new Metadata();
      // The top-level object maps each object type name to its description object. A later key
      // with the same type name overwrites the earlier entry in the metadata.
      JObject jObject = JObject.Load(reader);
      foreach (var jToken in jObject) {
        ObjectTypeName objectTypeName = (ObjectTypeName)jToken.Key;
        // Every value must be an object that carries a "fields" object. If "fields" is absent, the
        // schema read fails with a null reference.
        var descriptionObject = jToken.Value.Value<JObject>();

        var objectTypeDescription = _descriptionConverter.ReadDescription(descriptionObject);
        // The type name comes from the property key and is set after the description is read,
        // overriding anything the description reader assigned.
        objectTypeDescription.ObjectTypeName = objectTypeName;

        var schema = _schemaConverter.ReadSchema(objectTypeName, descriptionObject["fields"].Value<JObject>(), serializer);
        ObjectTypeMetadata objectTypeMetadata = new ObjectTypeMetadata(schema, objectTypeDescription);
        metadata[objectTypeName] = objectTypeMetadata;
      }

      return metadata;
    }

    public override bool CanConvert(Type objectType) {
      return objectType == typeof(Metadata);
    }
  }
}
