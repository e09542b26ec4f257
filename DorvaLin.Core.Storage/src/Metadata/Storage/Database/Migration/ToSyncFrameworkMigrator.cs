/*
 * Moves a client onto the sync framework storage in three steps. First, the favorites stored
 * locally for each object type are pushed to the online backend, with one bulk call per type.
 * Next, the sync time is reset and the application state is switched to the sync framework
 * storage. Last, a full object-type sync is queued. The steps run in that order inside one try
 * block, so a failure while uploading favorites leaves the flag unset and queues no sync.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.Metadata.Storage.Database;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Setting;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.Metadata.Storage.Database.Migration
{
    public class ToSyncFrameworkMigrator
    {
        private readonly IDataObjectDatabaseHandler _database;
        private readonly IOnlineBackend _onlineBackend;
        private readonly IApplicationStates _applicationStates;
        private readonly ISynchronizationManager _synchronizationManager;
        private readonly ISyncDatabaseHandler _syncDatabaseHandler;
        private static readonly ILogger s_Logger = LogManager.Get<ToSyncFrameworkMigrator>();

        public ToSyncFrameworkMigrator(IDataObjectDatabaseHandler database, IOnlineBackend onlineBackend, IApplicationStates applicationStates,
            ISynchronizationManager synchronizationManager, ISyncDatabaseHandler syncDatabaseHandler)
        {
            _database = database;
            _onlineBackend = onlineBackend;
            _applicationStates = applicationStates;
            _synchronizationManager = synchronizationManager;
            _syncDatabaseHandler = syncDatabaseHandler;
        }

        /// <summary>
        /// An exception from any step is logged and not rethrown, so callers cannot tell a failed
        /// migration from a finished one, and every step after the failing one is skipped.
        /// </summary>
        public virtual async Task Migrate()
        {
            try
            {
                await StoreFavoritesOnServerSide();
                await AfterMigrationIsDoneAsync();
                await StartSync();
            }
            catch (Exception ex)
            {
                s_Logger.Error("An exception occurred during the database migration", ex);
            }
        }

        private async Task StoreFavoritesOnServerSide()
        {
            var objectTypeNames = await _syncDatabaseHandler.GetStoredObjectTypeNames();

            // Types are handled one at a time, so an exception for one type stops the remaining
            // types from being uploaded.
            foreach (var objectTypeName in objectTypeNames)
            {
                await MigrateFavorites(objectTypeName);
            }
        }

        private async Task MigrateFavorites(ObjectTypeName objectTypeName)
        {
            var favorites = await GetFavorites(objectTypeName);
            // Types with no stored favorites are skipped, so the backend never receives an empty
            // bulk call.
            if (favorites.Any())
                await _onlineBackend.MassFavorize(objectTypeName, favorites.ToArray());
        }

        private async Task<List<GUID>> GetFavorites(ObjectTypeName objectTypeName)
        {
            // The GGUID of each stored data object is cast to GUID to build the list sent to the
            // backend.
            return (await _database.GetFavorites(objectTypeName)).Objects.Select(dataObject => (GUID) dataObject.GGUID).ToList();
        }

        private async Task AfterMigrationIsDoneAsync()
        {
            // The reset happens before the storage flag is set and before the full sync is queued.
            await _syncDatabaseHandler.ResetSyncTime();
            _applicationStates.UseSyncFrameworkStorage.Value = true;
        }

        private async Task StartSync()
        {
            // The sync is queued as a full-scope, object-type sync marked as user-triggered.
            await _synchronizationManager.QueueSync(new SyncConfig(SyncType.ObjectType, SyncScope.Full, SyncTrigger.User));
        }
    }
}
