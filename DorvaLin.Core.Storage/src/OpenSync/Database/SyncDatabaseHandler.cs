/*
 * Reads and writes sync state in the local store, using a connection from the base class for each
 * call. Key/value metadata rows hold the sync id, the last sync time and a JSON-serialized sync
 * configuration. Data-object rows and view rows carry a change type, and pending work is found by
 * filtering on it. GetChangesForSync turns each changed data object's JSON delta into a delete or
 * data-object change, then appends the changed views.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using DorvaLin.Core.Storage.OpenSync.Database.Serialization;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
    public sealed class SyncDatabaseHandler : OpenSyncDatabaseHandlerBase, ISyncDatabaseHandler
    {
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        
        public SyncDatabaseHandler(IDatabaseRepository databaseRepository, IDateTimeInfoProvider dateTimeInfoProvider)
            : base(databaseRepository)
        {
            _dateTimeInfoProvider = dateTimeInfoProvider;
        }

        /// <summary>
        /// Ermittelt die eindeutige Id der lokalen Datenbank.
        /// </summary>
        /// <returns>Globaler Identifier der lokalen Datenbank</returns>
        public async Task<string> GetSyncId()
        {
            return await GetMetadataValue("syncId");
        }

        public async Task<DateTime?> GetLastSyncTime()
        {
            var lastSyncTimeValue = await GetMetadataValue("lastSyncTime");

            if (lastSyncTimeValue == null)
                return null;

            // The return value of TryParse is not checked, so an unparsable value leaves
            // lastSyncTime at DateTime.MinValue and that is returned instead of null. The
            // invariant culture matches the format UpdateSyncTime writes.
            DateTime.TryParse(lastSyncTimeValue, CultureInfo.InvariantCulture.DateTimeFormat,
                DateTimeStyles.None, out var lastSyncTime);

            return lastSyncTime;
        }

        public async Task ResetSyncTime()
        {
            var connection = await GetConnectionAsync();

            // Writing a null Value under the key, instead of removing the row, makes
            // GetLastSyncTime return null, as though no sync had happened.
            await connection.InsertOrReplaceAsync(new OpenSyncMetadata
            {
                Key = "lastSyncTime",
                Value = null
            });
        }

        public async Task UpdateSyncTime()
        {
            var connection = await GetConnectionAsync();
            // The time comes from the injected provider rather than the system clock. It is stored
            // with the invariant culture so GetLastSyncTime can parse it back.
            var time = _dateTimeInfoProvider.Now;
            var metadata = new OpenSyncMetadata
            {
                Key = "lastSyncTime",
                Value = time.ToString(CultureInfo.InvariantCulture)
            };

            await connection.InsertOrReplaceAsync(metadata);
        }

        public async Task<string> GetMetadataValue(string metadataKey)
        {
            var connection = await GetConnectionAsync();
            // Yields the first row with this key, or null when none exists, so a missing key
            // returns null.
            var openSyncMetadata = await connection.QueryFirstOrDefaultAsync<OpenSyncMetadata>(
                metadata => metadata.Key == metadataKey);

            return openSyncMetadata?.Value;
        }

        public async Task<IEnumerable<ObjectTypeName>> GetStoredObjectTypeNames()
        {
            var distinctTypeNames = await (await GetConnectionAsync())
                .QueryDistinctValuesAsync<OpenSyncDataObject, string>(
                    openSyncDataObject => openSyncDataObject.ObjectTypeName);

            // Each distinct stored string is cast back to an ObjectTypeName. The sequence is built
            // lazily from the queried list.
            return distinctTypeNames.Select(type => (ObjectTypeName) type);
        }

        /// <summary>
        /// Records with no change (None) or only a scheduled refresh (Refresh) do not count as unsent changes.
        /// </summary>
        public async Task<bool> HasPendingChanges()
        {
            var connection = await GetConnectionAsync();
            
            var pendingObjectsCount =
                await connection.CountAsync<OpenSyncDataObject>(dataObject =>
                    dataObject.ChangeType != SyncOperationType.None
                    && dataObject.ChangeType != SyncOperationType.Refresh);
            var pendingViewObjectsCount =
                await connection.CountAsync<OpenSyncView>(view =>
                    view.ChangeType != SyncOperationType.None
                    && view.ChangeType != SyncOperationType.Refresh);

            // The two table counts are summed, so either table alone is enough; for example, 0
            // pending objects and 2 pending views give true.
            return pendingObjectsCount + pendingViewObjectsCount > 0;
        }

        public async Task<bool> IsDataObjectCreatePending(
            ObjectTypeName objectTypeName, GUID gguid)
        {
            var connection = await GetConnectionAsync();
            // Both keys become strings before the query because the expression compares them with
            // the stored string columns. The enum values are compared as ints.
            var objectTypeNameString = objectTypeName.ToString();
            var gguidString = gguid.ToString();
            var pendingCount = await connection.CountAsync<OpenSyncDataObject>(
                dataObject => dataObject.Gguid == gguidString
                              && dataObject.ObjectTypeName == objectTypeNameString
                              && (int) dataObject.ChangeType == (int) SyncOperationType.Create);

            return pendingCount > 0;
        }

        public async Task<IEnumerable<SyncChangeBase>> GetChangesForSync()
        {
            var connection = await GetConnectionAsync();
            // Unlike the view query below and HasPendingChanges, this filter keeps data objects
            // marked Refresh. Refresh-only objects are therefore returned for sync even when
            // HasPendingChanges reports false.
            var dataObjects = await connection.QueryAsync<OpenSyncDataObject>(
                dataObject => dataObject.ChangeType != SyncOperationType.None);
            // Select is deferred, so CreateSyncChangeObject and its JSON deserialization run only
            // when the caller enumerates the result.
            var syncChanges = dataObjects.Select(CreateSyncChangeObject);
            var views = await connection.QueryAsync<OpenSyncView>(
                view => view.ChangeType != SyncOperationType.None
                        && view.ChangeType != SyncOperationType.Refresh);
            var syncViews = views.Select(view => view.ToSyncViewObjectChange());

            // Data-object changes come before view changes in the combined sequence.
            return syncChanges.Concat(syncViews);
        }

        public async Task StoreSyncConfiguration(ISyncConfiguration syncConfiguration)
        {
            // A null configuration is ignored, so any previously stored configuration stays in
            // place.
            if (syncConfiguration == null)
                return;

            var connection = await GetConnectionAsync();
            var openSyncConfigurationMetadata = new OpenSyncMetadata()
            {
                Key = "syncConfiguration",
                Value = EntityJsonConverter.Serialize(syncConfiguration)
            };

            await connection.InsertOrReplaceAsync(openSyncConfigurationMetadata);
        }

        public async Task<ISyncConfiguration> GetSyncConfiguration()
        {
            var configurationMetadata = await (await GetConnectionAsync()).QueryFirstOrDefaultAsync<OpenSyncMetadata>(
                metadata => metadata.Key == "syncConfiguration");

            // The stored JSON is always deserialized as the concrete SyncConfiguration type,
            // whatever implementation was stored.
            return configurationMetadata == null
                ? null
                : EntityJsonConverter.Deserialize<SyncConfiguration>(configurationMetadata.Value);
        }

        private SyncChangeBase CreateSyncChangeObject(OpenSyncDataObject change)
        {
            // The delta is deserialized before the switch, so every change type, including Delete,
            // needs valid JSON in ChangeDelta.
            var syncDataObjectChangeDelta =
                    EntityJsonConverter.Deserialize<SyncDataObjectChangeDelta>(change.ChangeDelta);
            
            switch (change.ChangeType)
            {
                case SyncOperationType.Delete:
                    return new SyncChangeDelete(syncDataObjectChangeDelta);

                // Every type other than Delete, such as Create or Refresh, becomes a
                // SyncDataObjectChange wrapping the same delta.
                default:
                    return new SyncDataObjectChange(syncDataObjectChangeDelta);
            }
        }
    }
}
