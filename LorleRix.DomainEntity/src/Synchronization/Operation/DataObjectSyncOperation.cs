/*
 * Sync operation carrying one data object together with the object type name it belongs to.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace LorleRix.DomainEntity.Synchronization.Operation
{
    public sealed class DataObjectSyncOperation : SyncOperationBase
    {
        public IDataObject DataObject { get; set; }

        [JsonProperty(PropertyName = "objectType")]
        public ObjectTypeName ObjectTypeName { get; set; }
    }
}
