/*
 * Runs one data-object sync pass for form-sync requests and declines request-sync ones. Sync
 * builds a new DataObjectsSynchronizer from the six injected dependencies on every call and awaits
 * its Run with the caller's cancellation token. The returned bool tells whether a pass was run:
 * false means the sync type was not handled here, and true means the synchronizer finished without
 * throwing. No state is kept between calls, so each Sync starts from whatever the injected
 * handlers and providers hold at that moment.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity.Synchronization;
using VelreRa.Util;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.Database.Sync.Synchronizer;
using DorvaLin.Core.Storage.LocalFileStorage;

namespace DorvaLin.Core.Storage.Database.Sync
{
    public class DataObjectSynchronizationProcess : IDataObjectSynchronizationProcess
    {
        private readonly IDataObjectDatabaseHandler _databaseHandler;
        private readonly IOnlineBackend _onlineBackend;
        private readonly ITimeFrameSyncInfoProvider _timeFrameSyncInfoProvider;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly IOfflineFileRepository _offlineFileRepository;
        private readonly ISyncDatabaseHandler _syncDatabaseHandler;

        public DataObjectSynchronizationProcess(
            IDataObjectDatabaseHandler databaseHandler, 
            IOnlineBackend onlineBackend,
            ITimeFrameSyncInfoProvider timeFrameSyncInfoProvider,
            IDateTimeInfoProvider dateTimeInfoProvider,
            IOfflineFileRepository offlineFileRepository,
            ISyncDatabaseHandler syncDatabaseHandler)
        {
            this._databaseHandler = databaseHandler;
            this._onlineBackend = onlineBackend;
            this._timeFrameSyncInfoProvider = timeFrameSyncInfoProvider;
            this._dateTimeInfoProvider = dateTimeInfoProvider;
            this._offlineFileRepository = offlineFileRepository;
            this._syncDatabaseHandler = syncDatabaseHandler;
        }

        public async Task<bool> Sync(SyncType syncType = SyncType.FormSyncData, CancellationToken? cancellationToken = null)
        {
            // Request-sync calls are rejected before anything is built, so nothing reaches the
            // backend or the databases for that type.
            if (syncType == SyncType.RequestSyncData)
            {
                return false;
            }

            // A new synchronizer per call means no state from an earlier run carries over into
            // this one.
            DataObjectsSynchronizer dataObjectsSynchronizer = new DataObjectsSynchronizer(
                this._timeFrameSyncInfoProvider,
                this._dateTimeInfoProvider,
                this._onlineBackend,
                this._databaseHandler,
                this._offlineFileRepository,
                this._syncDatabaseHandler);
            // Exceptions from Run, including cancellation, propagate to the caller, so true is
            // only returned after a full run.
            await dataObjectsSynchronizer.Run(cancellationToken);

            return true;
        }
    }
}
