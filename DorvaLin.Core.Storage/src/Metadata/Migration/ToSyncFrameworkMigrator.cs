/*
 * Moves local data over to sync-framework storage in three steps. First, for each stored object
 * type, it collects the GGUIDs of local favorites and sends them to the server in one MassFavorize
 * call per type. Next it resets the sync time and sets the UseSyncFrameworkStorage flag. Finally
 * it queues a forced full sync with the User trigger. A single catch covers all three steps, so
 * the first failure skips every step after it, and the error is logged but never reaches the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Common.Sync;
using LorleRix.DomainEntity;
using LorleRix.Backend;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.Metadata.Migration
{
    public class ToSyncFrameworkMigrator
    {
        private readonly IDataObjectDatabaseHandler _database;
        private readonly IOnlineBackend _onlineBackend;
        private readonly IApplicationStates _applicationStates;
        private readonly ISynchronizationManager _synchronizationManager;
        private readonly ISyncDatabaseHandler _syncDatabaseHandler;

        public ToSyncFrameworkMigrator(
            IDataObjectDatabaseHandler database,
            IOnlineBackend onlineBackend,
            IApplicationStates applicationStates,
            ISynchronizationManager synchronizationManager,
            ISyncDatabaseHandler syncDatabaseHandler)
        {
            _database = database;
            _onlineBackend = onlineBackend;
            _applicationStates = applicationStates;
            _synchronizationManager = synchronizationManager;
            _syncDatabaseHandler = syncDatabaseHandler;
        }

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
            var objectTypes = await _syncDatabaseHandler.GetStoredObjectTypeNames();
            // Object types are handled one after another. If one type throws, the remaining types
            // are not sent, and the flag and sync steps are skipped too.
            foreach (var objectTypeName in objectTypes)
            {
                await MigrateFavorites(objectTypeName);
            }
        }

        private async Task MigrateFavorites(ObjectTypeName objectTypeName)
        {
            var favorites = await GetFavorites(objectTypeName);
            // Types with no favorites make no server call.
            if (favorites.Any())
            {
                await _onlineBackend.MassFavorize(objectTypeName, favorites.ToArray());
            }
        }

        private async Task<List<GUID>> GetFavorites(ObjectTypeName objectTypeName)
        {
            var dataObjects = (await _database.GetFavorites(objectTypeName)).Objects;
            return dataObjects.Select(dataObject => dataObject.GGUID).ToList();
        }

        private async Task AfterMigrationIsDoneAsync()
        {
            // The sync time is reset before the storage flag is set. If QueueSync fails
            // afterwards, the flag stays true and only the error is logged.
            await _syncDatabaseHandler.ResetSyncTime();
            _applicationStates.UseSyncFrameworkStorage.Value = true;
        }

        private async Task StartSync()
        {
            // ForceFullSync with the Full scope refreshes all object types after the switch.
            await _synchronizationManager.QueueSync(new SyncConfig(SyncType.ForceFullSync, SyncScope.Full, SyncTrigger.User));
        }

        private static readonly ILogger s_Logger = LogManager.Get<ToSyncFrameworkMigrator>();
    }
}
