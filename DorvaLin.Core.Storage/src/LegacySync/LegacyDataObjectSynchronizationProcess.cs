/*
 * Runs a data object synchronization by building a DataObjectsSynchronizer from the six injected
 * collaborators and awaiting its Run. Requests for uploads alone are declined. Every other sync
 * type starts the same synchronizer. A new synchronizer is built on each call, so the process
 * keeps only its injected dependencies between calls.
 */
using VelreRa.Util;
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.Files.Offline;
using DorvaLin.Core.Storage.LegacySync.Synchronizers;
using LorleRix.Backend;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.LegacySync
{
    public class LegacyDataObjectSynchronizationProcess : IDataObjectSynchronizationProcess
    {
        private readonly IDataObjectDatabaseHandler _databaseHandler;
        private readonly IOnlineBackend _onlineBackend;
        private readonly ITimeFrameSyncInfoProvider _timeFrameSyncInfoProvider;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly IOfflineFileRepository _offlineFileRepository;
        private readonly ISyncDatabaseHandler _syncDatabaseHandler;

        public LegacyDataObjectSynchronizationProcess(IDataObjectDatabaseHandler databaseHandler, IOnlineBackend onlineBackend, ITimeFrameSyncInfoProvider timeFrameSyncInfoProvider, IDateTimeInfoProvider dateTimeInfoProvider, IOfflineFileRepository offlineFileRepository, ISyncDatabaseHandler syncDatabaseHandler)
        {
            _databaseHandler = databaseHandler;
            _onlineBackend = onlineBackend;
            _timeFrameSyncInfoProvider = timeFrameSyncInfoProvider;
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _offlineFileRepository = offlineFileRepository;
            _syncDatabaseHandler = syncDatabaseHandler;
        }

        /// <summary>
        /// Apart from the Uploads check, syncType does not change what runs: SyncType.All and any
        /// other value start the same synchronizer. The nullable cancellation token is passed
        /// through unchanged.
        /// </summary>
        public async Task<bool> Sync(SyncType syncType = SyncType.All, CancellationToken? cancellationToken = null)
        {
            // A false result tells the caller that nothing ran. Only SyncType.Uploads leads here.
            if (syncType == SyncType.Uploads)
            {
                // we do not have a legacy implementation for this... 
                return false;
            }

            // The same injected collaborators are passed to each synchronizer built here.
            var synchronization = new DataObjectsSynchronizer(_timeFrameSyncInfoProvider, _dateTimeInfoProvider, _onlineBackend, _databaseHandler, _offlineFileRepository, _syncDatabaseHandler);
            // An exception thrown by Run reaches the caller, so true is returned only after Run
            // completes.
            await synchronization.Run(cancellationToken);
            return true;
        }
    }
}
