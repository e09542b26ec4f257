using Newtonsoft.Json;

namespace LorleRix.DomainEntity.Synchronization
{
    /// <summary>
    /// The offline sync configuration the server hands out when a sync starts: its settings and
    /// its state ({"settings": {...}, "state": {"maxJournalId": n}}).
    /// </summary>
    public class SyncConfiguration : ISyncConfiguration
    {
        [JsonProperty("settings")]
        public SyncSettings Settings { get; set; } = new SyncSettings();

        [JsonProperty("state")]
        public SyncConfigurationState State { get; set; }
    }

    /// <summary>
    /// How far the server's journal had got when the configuration was made.
    /// </summary>
    public class SyncConfigurationState
    {
        [JsonProperty("maxJournalId")]
        public int? MaxJournalId { get; set; }
    }
}
