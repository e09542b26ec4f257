/*
 * Payloads for sync changes. SyncChangeDelta names an object by type and GUID and may carry a
 * favorite flag; SyncDataObjectChangeDelta adds the journal id, field values, permissions and
 * foreign-edit permission. Each optional member is left out of the JSON while null, so only the
 * parts that are set get sent.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace LorleRix.DomainEntity
{
    [PublicAPI]
    public class SyncChangeDelta
    {
        [JsonProperty(PropertyName = "objectType")]
        public ObjectTypeName ObjectTypeName { get; set; }
        public GUID Guid { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		public bool? IsFavorite { get; set; }
    }

    [PublicAPI]
    public class SyncDataObjectChangeDelta : SyncChangeDelta
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? MaxJournalId { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IDictionary<string, object> Fields { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IEnumerable<Permission> Permissions { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? ForeignEditPermission { get; set; }
    }
}
