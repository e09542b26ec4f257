/*
 * Moves the client onto sync-framework storage. For every stored object type it sends the locally
 * marked favorites to the server in one mass call. It then resets the sync time, sets the
 * application flag for sync-framework storage, and queues a full manual sync. The steps run
 * strictly in sequence. Any exception stops the remaining steps and is only logged, so the
 * returned task completes even when the move failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Common.Sync;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.Database.Migration
{
  public class ToSyncFrameworkMigrator
  {
    private static readonly ILogger s_Logger = LogManager.Get<ToSyncFrameworkMigrator>();

    private readonly IDataObjectDatabaseHandler _database;
    private readonly IOnlineBackend _onlineBackend;
    private readonly IApplicationStates _applicationStates;
    private readonly ISynchronizationManager _synchronizationManager;
    private readonly ISyncDatabaseHandler _syncDatabaseHandler;

    public ToSyncFrameworkMigrator( IDataObjectDatabaseHandler database, IOnlineBackend onlineBackend, IApplicationStates applicationStates, ISynchronizationManager synchronizationManager,  ISyncDatabaseHandler syncDatabaseHandler )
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
        // The order matters: if sending favorites fails, the flag stays unset and no sync is
        // queued.
        await StoreFavoritesOnServerSide();
        await AfterMigrationIsDoneAsync();
        await StartSync();
      }
      catch (Exception e)
      {
        s_Logger.Error( "An exception occurred during the database migration", e );
      }

    }

    private async Task StoreFavoritesOnServerSide()
    {
      foreach (var objectTypeName in await _syncDatabaseHandler.GetStoredObjectTypeNames())
        await MigrateFavorites( objectTypeName );
    }

    private async Task MigrateFavorites( ObjectTypeName objectTypeName )
    {
      var favorites = await GetFavorites( objectTypeName );

      // Types without favorites are skipped, so no mass call is made with an empty array.
      if (favorites.Any())
        await _onlineBackend.MassFavorize( objectTypeName, favorites.ToArray() );
    }

    private async Task<List<GUID>> GetFavorites(ObjectTypeName objectTypeName)
    {
      // Collects the GGUID of each favorite object the local database returns for this type, cast
      // to GUID.
      return (await _database.GetFavorites(objectTypeName)).Objects.Select( dataObject => (GUID) dataObject.GGUID ).ToList();
    }

    private async Task AfterMigrationIsDoneAsync()
    {
      // The reset runs before the storage flag is switched and before the full sync is queued.
      await _syncDatabaseHandler.ResetSyncTime();
      _applicationStates.UseSyncFrameworkStorage.Value = true;
    }

    private async Task StartSync()
    {
      await _synchronizationManager.QueueSync( new SyncConfig( SyncType.Full, SyncScope.Full, SyncTrigger.Manual ) );
    }
  }
}
