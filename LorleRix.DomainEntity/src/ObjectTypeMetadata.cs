using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;
using LorleRix.DomainEntity.Description;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// Field schema and description of one object type.
    /// </summary>
    public class ObjectTypeMetadata
    {
        public Schema.Schema Schema { get; }

        public DataObjectDescription Description { get; }

        public ObjectTypeName ObjectTypeName => Description?.ObjectTypeName ?? Schema?.ObjectTypeName;

        public ObjectTypeMetadata(Schema.Schema schema, DataObjectDescription description)
        {
            Schema = schema;
            Description = description;
        }
    }

    /// <summary>
    /// The metadata of several object types as one server response delivers it
    /// ({typeName: {description..., "fields": {...}}}). Serialised through
    /// ObjectTypeMetadataCollectionConverter.
    /// </summary>
    [JsonConverter(typeof(ObjectTypeMetadataCollectionConverter))]
    public class ObjectTypeMetadataCollection : Metadata
    {
    }
}
