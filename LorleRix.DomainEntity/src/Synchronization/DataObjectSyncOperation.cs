/*
 * Sync operation carrying a data object and its object type, which serializes to JSON as
 * objectType.
 */
using Newtonsoft.Json;

namespace LorleRix.DomainEntity.Synchronization
{
    public sealed class DataObjectSyncOperation : Operation.SyncOperationBase
    {
        public IDataObject DataObject { get; set; }

        [JsonProperty(PropertyName = "objectType")]
        public ObjectTypeName ObjectTypeName { get; set; }   
    }
}
