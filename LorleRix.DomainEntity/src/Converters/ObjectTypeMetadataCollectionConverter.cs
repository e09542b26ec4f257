/*
 * Reads a JSON object whose property names are object type names into an
 * ObjectTypeMetadataCollection. Each property value is parsed twice: the whole object by
 * DataObjectDescriptionConverter, and its "fields" object by SchemaConverter. The two results are
 * combined into one ObjectTypeMetadata, which is stored under the type name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Description;

namespace LorleRix.DomainEntity.Converters
{
    public class ObjectTypeMetadataCollectionConverter : EntityConverter<ObjectTypeMetadataCollection>
    {
        /// <summary>
        /// Both helper converters are created once per instance and reused for every type in every
        /// read.
        /// </summary>
        private readonly SchemaConverter _schemaConverter = new SchemaConverter();
        private readonly DataObjectDescriptionConverter _descriptionConverter = new DataObjectDescriptionConverter();

        protected override ObjectTypeMetadataCollection ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var objectTypeMetadataCollection = new ObjectTypeMetadataCollection();
            var rootJObject = JObject.Load(reader, EntityConverter.LoadSettings);
            foreach (var typeObjectToken in rootJObject)
            {
                var objectTypeName = (ObjectTypeName) typeObjectToken.Key;
                var objectDescription = _descriptionConverter.ReadDescription(typeObjectToken.Value.Value<JObject>());
                // The name comes from the property key and is set after parsing, so it replaces
                // any name the description converter produced.
                objectDescription.ObjectTypeName = objectTypeName;
                var schemaDescription = _schemaConverter.ReadSchema(objectTypeName, typeObjectToken.Value.Value<JObject>()["fields"].Value<JObject>(), serializer);
                var objectDescriptor = new ObjectTypeMetadata(schemaDescription, objectDescription);
                // Indexer assignment means a later entry for the same name replaces an earlier
                // one.
                objectTypeMetadataCollection[objectTypeName] = objectDescriptor;
            }

            return objectTypeMetadataCollection;
        }
    }
}
