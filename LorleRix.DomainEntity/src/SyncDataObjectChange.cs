/*
 * Sync change that sends a data-object delta under the JSON name "dataObject" and lifts the
 * delta's MaxJournalId onto the change itself.
 */
using Newtonsoft.Json;

namespace LorleRix.DomainEntity
{
    public sealed class SyncDataObjectChange : SyncChangeBase
    {
        [JsonProperty(PropertyName = "dataObject")]
        public SyncDataObjectChangeDelta ChangeDelta { get; }

        public SyncDataObjectChange(SyncDataObjectChangeDelta changeDelta)
        {
            ChangeDelta = changeDelta;
            MaxJournalId = changeDelta.MaxJournalId;
        }
    }
}
