/*
 * Builds one TimeFrameAction per object type in a single dictionary. It then runs a new
 * SingleObjectTypeDataObjectSynchronizer for each entry, one after another. All entries share the
 * same backend, database handler, offline file repository and time window. The sync time is
 * written only after every type has finished.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.Files.Offline;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.LegacySync.Synchronizers
{
    /// <summary>
    /// One legacy synchronization pass over all object types: the active types load the current
    /// day's window, the inactive types clear it, every other stored type only refreshes the
    /// records it holds. The sync time is stored after the pass.
    /// </summary>
    internal class DataObjectsSynchronizer : ISynchronizer
    {
        private readonly ITimeFrameSyncInfoProvider _timeFrameSyncInfoProvider;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly IOnlineBackend _onlineBackend;
        private readonly IDataObjectDatabaseHandler _databaseHandler;
        private readonly IOfflineFileRepository _offlineFileRepository;
        private readonly ISyncDatabaseHandler _syncDatabaseHandler;

        public DataObjectsSynchronizer(ITimeFrameSyncInfoProvider timeFrameSyncInfoProvider, IDateTimeInfoProvider dateTimeInfoProvider,
            IOnlineBackend onlineBackend, IDataObjectDatabaseHandler databaseHandler, IOfflineFileRepository offlineFileRepository,
            ISyncDatabaseHandler syncDatabaseHandler)
        {
            _timeFrameSyncInfoProvider = timeFrameSyncInfoProvider;
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _onlineBackend = onlineBackend;
            _databaseHandler = databaseHandler;
            _offlineFileRepository = offlineFileRepository;
            _syncDatabaseHandler = syncDatabaseHandler;
        }

        public async Task Run(CancellationToken? cancellationToken)
        {
            // The window runs from Today to exactly one day later. Every type in this pass uses
            // this same window.
            var timeFrame = new TimeFrame(_dateTimeInfoProvider.Today, _dateTimeInfoProvider.Today.AddDays(1));

            // Each later loop overwrites earlier entries, so active beats inactive and inactive
            // beats stored-only. For example, a type that is stored, inactive and active ends up
            // as Synchronize.
            var actions = new Dictionary<ObjectTypeName, TimeFrameAction>();
            foreach (var objectTypeName in await _syncDatabaseHandler.GetStoredObjectTypeNames())
                actions[objectTypeName] = TimeFrameAction.Nothing;
            foreach (var objectTypeName in _timeFrameSyncInfoProvider.GetInactiveObjectTypes())
                actions[objectTypeName] = TimeFrameAction.Clear;
            foreach (var objectTypeName in _timeFrameSyncInfoProvider.GetActiveObjectTypes())
                actions[objectTypeName] = TimeFrameAction.Synchronize;

            // Cancellation is checked between types, so a type that has started finishes before
            // the token is seen again.
            foreach (var action in actions)
            {
                cancellationToken?.ThrowIfCancellationRequested();

                // A fresh instance is built for each type because each one keeps its own snapshot
                // of stored records.
                var synchronizer = new SingleObjectTypeDataObjectSynchronizer(action.Key, timeFrame, _timeFrameSyncInfoProvider,
                    action.Value, _onlineBackend, _databaseHandler, _offlineFileRepository);
                await synchronizer.Run(cancellationToken);
            }

            // This is skipped if cancellation is thrown or a per-type synchronizer rethrows a
            // non-access-right backend error. Access right errors are handled per type, so they do
            // not stop this update.
            await _syncDatabaseHandler.UpdateSyncTime();
        }
    }
}
