/*
 * Sync settings, for now only view limits. SyncViewSettings keeps two limits that fall back to 7
 * views and 500 records when unset or set to null. ExceedsOfflineRecordCount compares a view's
 * RECORDCOUNT field against the record limit.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace LorleRix.DomainEntity.Synchronization
{
    public sealed class SyncSettings
    {
        [JsonProperty("view")]
        public ISyncViewSettings View { get; set; } = new SyncViewSettings();
    }

    public sealed class SyncViewSettings : ISyncViewSettings
    {
        public const int DefaultViewLimit = 7;

        public const int DefaultViewRecordLimit = 500;

        /// <summary>
        /// Backing fields hold plain ints, so the nullable properties never return null.
        /// </summary>
        private int _viewLimit = DefaultViewLimit;

        private int _viewRecordLimit = DefaultViewRecordLimit;

        [JsonProperty("viewLimit")]
        public int? ViewLimit
        {
            get { return _viewLimit; }
            // Assigning null restores the default instead of storing null.
            set { _viewLimit = value ?? DefaultViewLimit; }
        }

        [JsonProperty("viewRecordLimit")]
        public int? ViewRecordLimit
        {
            get { return _viewRecordLimit; }
            // Assigning null restores 500.
            set { _viewRecordLimit = value ?? DefaultViewRecordLimit; }
        }

        public bool ExceedsOfflineRecordCount(IViewObject view)
        {
            int? limit = ViewRecordLimit;
            // A missing or null RECORDCOUNT counts as 0, so such a view never exceeds a
            // non-negative limit.
            int recordCount = view.GetField<int?>((FieldName)"RECORDCOUNT") ?? 0;

            // With the default limit 500, a record count of 501 returns true and a count of 500
            // returns false.
            return (limit < recordCount) && (limit != null);
        }
    }
}
