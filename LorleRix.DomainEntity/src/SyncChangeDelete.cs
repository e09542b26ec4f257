/*
 * Sync change that marks one object as deleted, copying its type, GUID and journal id from a
 * delta; the JSON carries the constant Deleted flag and the type under "objectType".
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace LorleRix.DomainEntity
{
    [PublicAPI]
    public sealed class SyncChangeDelete: SyncChangeBase
    {
        [JsonProperty(PropertyName = "objectType")]
        public ObjectTypeName ObjectTypeName { get; }

        public GUID Guid { get; }

        public bool Deleted => true;

        public SyncChangeDelete(SyncDataObjectChangeDelta changeDelta)
        {
            ObjectTypeName = changeDelta.ObjectTypeName;
            Guid = changeDelta.Guid;
            MaxJournalId = changeDelta.MaxJournalId;
        }
    }
}
