/*
 * Moves data objects from an older metadata SQLite database into the open sync database.
 * Initialize must run first, because it records the metadata file path, or null when the file is
 * absent. MoveExistingDataIntoOpenSyncDatabase then opens that file and checks for a
 * SerializedDataObject table. If the table is there, it deserializes each row, converts it through
 * OfflineDataObjectUtil and writes it into the caller's transaction. Last, it stamps lastSyncTime
 * and drops the old table. Any exception is logged and not rethrown, so rows already written to
 * the transaction stay there.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;
using VelreRa.Util;
using SQLite;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.Files;
using DorvaLin.Core.Storage.LegacySync.Models;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using DorvaLin.Core.Storage.OpenSync.Database.Serialization;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
    public class OpenSyncDataObjectStorageMigrator
    {
        private static readonly ILogger Logger = LogManager.Get<OpenSyncDataObjectStorageMigrator>();

        private readonly IStorageItemRepository _storageItemRepository;
        private readonly IDateTimeInfoProvider _timeProvider;
        private readonly OfflineDataObjectUtil _dataObjectUtil;
        /// <summary>
        /// Set only by Initialize. It stays null when Initialize has not run or the metadata file
        /// does not exist.
        /// </summary>
        private string _metadataDbPath;

        public OpenSyncDataObjectStorageMigrator(IStorageItemRepository storageItemRepository,
            IDateTimeInfoProvider timeProvider, OfflineDataObjectUtil dataObjectUtil)
        {
            _storageItemRepository = storageItemRepository;
            _timeProvider = timeProvider;
            _dataObjectUtil = dataObjectUtil;
        }

        public async Task Initialize()
        {
            _metadataDbPath = await GetMetadataDatabasePath();
        }

        internal void MoveExistingDataIntoOpenSyncDatabase(IDatabaseTransaction openSyncTransaction)
        {
            // Either case makes the whole move a no-op.
            if (String.IsNullOrEmpty(_metadataDbPath))
            {
                return;
            }

            // The using disposes the connection on every path, including the early return and a
            // caught exception.
            using (var metadataDbConnection = new SQLiteConnection(_metadataDbPath, true))
            {
                try
                {
                    if (!ContainsDataObjects(metadataDbConnection))
                    {
                        return;
                    }

                    // The old table is dropped only after the copy and the timestamp succeed, so a
                    // failed copy leaves it in place for ContainsDataObjects to find on the next
                    // run.
                    CopyDataObjects(metadataDbConnection, openSyncTransaction);
                    UpdateLastSyncTime(openSyncTransaction);
                    RemoveDataObjectTable(metadataDbConnection);
                }
                catch (Exception e)
                {
                    // The exception is swallowed, so database maintenance carries on without the
                    // migrated data.
                    Logger.Error("Failed migrating data from the old database.", e);
                }
            }
        }

        private async Task<string> GetMetadataDatabasePath()
        {
            var file = _storageItemRepository.MetadataDatabaseFile;
            if (!await file.ExistsAsync())
            {
                return null;
            }

            return file.Path;
        }

        private bool ContainsDataObjects(SQLiteConnection metadataDbConnection)
        {
            // The table is looked up by the class name. A table that does not exist reports no
            // columns, so Any() returns false.
            var tableInfoForDataObjects = metadataDbConnection.GetTableInfo(typeof(SerializedDataObject).Name);
            if (tableInfoForDataObjects == null)
            {
                return false;
            }

            return tableInfoForDataObjects.Any();
        }

        /// <summary>
        /// Reads all <see cref="SerializedDataObject"/> instances of the metadata database and write all data objects into the open sync database.
        /// </summary>
        /// <param name="metadataDbConnection">metadata database connection</param>
        /// <param name="openSyncTransaction">open sync database transaction</param>
        private void CopyDataObjects(SQLiteConnection metadataDbConnection, IDatabaseTransaction openSyncTransaction)
        {
            // Rows are read one at a time while iterating and written straight into the open sync
            // transaction.
            foreach (var serializedDataObject in metadataDbConnection.Table<SerializedDataObject>())
            {
                CopyDataObject(openSyncTransaction, serializedDataObject);
            }
        }

        private void UpdateLastSyncTime(IDatabaseTransaction openSyncTransaction)
        {
            DateTime lastSyncTimeUtcKind = _timeProvider.Now;
            // Invariant-culture formatting keeps the stored text independent of the device's
            // culture settings.
            var lastSyncTime = new OpenSyncMetadata {Key = "lastSyncTime", Value = lastSyncTimeUtcKind.ToString(CultureInfo.InvariantCulture)};
            openSyncTransaction.InsertOrReplace(lastSyncTime);
        }

        private void RemoveDataObjectTable(SQLiteConnection metadataDbConnection)
        {
            metadataDbConnection.DropTable<SerializedDataObject>();
        }
        
        private void CopyDataObject(IDatabaseTransaction openSyncTransaction, SerializedDataObject serializedDataObject)
        {
            var dataObject = DeserializeDataObject(serializedDataObject);
            var openSyncDataObject = _dataObjectUtil.CreateOpenSyncDataObject(dataObject);
            // Insert-or-replace lets a rerun after a partial failure overwrite objects copied
            // earlier instead of adding them again.
            openSyncTransaction.InsertOrReplace(openSyncDataObject);
        }

        private LorleRix.DomainEntity.IDataObject DeserializeDataObject(SerializedDataObject serializedDataObject)
        {
            var dataObject =
                EntityJsonConverter.Deserialize<LorleRix.DomainEntity.DataObject>(serializedDataObject.Content);
            // ETag and the favorite flag come from the row's own columns and overwrite whatever
            // the JSON content held for them.
            dataObject.ETag = serializedDataObject.ETag;
            dataObject.IsFavorite = serializedDataObject.Favorite;
            return dataObject;
        }
    }
}
