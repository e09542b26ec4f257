/*
 * Sync change for a view, sent under "view" with its GUID repeated as "gguid"; this class never
 * sets MaxJournalId, so it stays out of the JSON.
 */
using Newtonsoft.Json;

namespace LorleRix.DomainEntity
{
    public class SyncViewObjectChange : SyncChangeBase
    {
        [JsonProperty(PropertyName = "view")]
        public SyncChangeDelta ChangeDelta { get; }

        [JsonProperty(PropertyName = "gguid")]
        public string GUID => ChangeDelta.Guid;

        public SyncViewObjectChange(SyncChangeDelta changeDelta)
        {
            ChangeDelta = changeDelta;
        }
    }
}
