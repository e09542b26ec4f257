/*
 * Base for sync changes: every instance gets a new random checksum, and a null MaxJournalId is
 * left out of the JSON.
 */
using System;
using Newtonsoft.Json;

namespace LorleRix.DomainEntity
{
    public abstract class SyncChangeBase
    {
        public string Checksum { get; } = Guid.NewGuid().ToString();

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? MaxJournalId { get; protected set; }
    }
}
