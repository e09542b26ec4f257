/*
 * Groups the name, description, schema and sync info of one object type. Instances are immutable
 * once built.
 */
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Schema;

namespace LorleRix.Backend.Session.Configuration
{
    public class BackendObjectTypeConfiguration
    {
        public ObjectTypeName ObjectTypeName { get; }
        public DataObjectDescription Description { get; }
        public Schema Schema { get; }
        public SyncInfo SyncInfo { get; }

        /// <summary>
        /// No argument is checked, so nulls are stored as given.
        /// </summary>
        public BackendObjectTypeConfiguration(ObjectTypeName objectTypeName, DataObjectDescription description, Schema schema, SyncInfo syncInfo)
        {
            ObjectTypeName = objectTypeName;
            Description = description;
            Schema = schema;
            SyncInfo = syncInfo;
        }
    }
}
