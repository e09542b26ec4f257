/*
 * Base of sync results: the operation id and type. Type is computed by subclasses and never
 * serialized.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace LorleRix.DomainEntity.Synchronization
{
    [PublicAPI]
    public abstract class SyncResult
    {
        [JsonIgnore]
        public abstract SyncResultType Type { get; }

        public GUID OperationId { get; set; }

        [JsonProperty("operation")]
        public SyncOperationType OperationType { get; set; }
    }
}
