/*
 * Read-only bundle of one object type's metadata: its name, description, schema and sync info, all
 * set once in the constructor. BackendSessionMetadata indexes these bundles by ObjectTypeName.
 */
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Schema;

namespace LorleRix.Backend.Session.Metadata
{
    public class BackendObjectTypeMetadata
    {
        public ObjectTypeName ObjectTypeName { get; }

        public DataObjectDescription Description { get; }

        public Schema Schema { get; }

        public SyncInfo SyncInfo { get; }

        public BackendObjectTypeMetadata(ObjectTypeName objectTypeName, DataObjectDescription description, Schema schema, SyncInfo syncInfo)
        {
            ObjectTypeName = objectTypeName;
            Description = description;
            Schema = schema;
            SyncInfo = syncInfo;
        }
    }
}
