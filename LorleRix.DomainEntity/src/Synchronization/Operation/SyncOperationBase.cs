/*
 * Fields shared by every sync operation. SyncOperationConverter reads the "operationType" value to
 * decide which subclass to create and then fills these fields.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity.Synchronization.Operation
{
    [PublicAPI]
    [JsonConverter(typeof(SyncOperationConverter))]
    public abstract class SyncOperationBase
    {
        /// <summary>
        /// The JSON name "operation" maps to OperationType, while "operationType" below holds the
        /// content type, so the two names are easy to swap by mistake.
        /// </summary>
        [JsonProperty(PropertyName = "operation")]
        public SyncOperationType OperationType { get; set; }

        /// <summary>
        /// SyncOperationConverter reads this key to choose the concrete subclass.
        /// </summary>
        [JsonProperty(PropertyName = "operationType")]
        public SyncOperationContentType OperationContentType { get; set; }

        public string OperationId { get; set; }

        public string RecordId { get; set; }

        public string Checksum { get; set; }
    }
}
