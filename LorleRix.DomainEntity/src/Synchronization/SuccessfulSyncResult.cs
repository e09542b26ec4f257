using JetBrains.Annotations;
using Newtonsoft.Json;

namespace LorleRix.DomainEntity.Synchronization
{
    /// <summary>
    /// Indicates a successful sync-result.
    /// </summary>
    public class SuccessfulSyncResult : SyncResult
    {
        /// <summary>
        /// This property has no setter and no initializer, so it always returns the default enum
        /// value.
        /// </summary>
        public override SyncResultType Type { get; }

        /// <summary>
        /// The checksum that the record has after the operation succeeded.
        /// </summary>
        public string NewChecksum { get; set; }
    }

    /// <summary>
    /// Indicates a successful sync-result of creation with new record id.
    /// </summary>
    public class CreatedSyncResult : SuccessfulSyncResult
    {
        /// <summary>
        /// The id the server gave to the new record.
        /// </summary>
        public string RecordId { get; set; }
    }
}
