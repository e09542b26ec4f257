/*
 * Keeps the sync info of one object type in step between the online backend and the metadata
 * database. Reads, fetches and stores are all keyed by the object type given to the constructor.
 * The cached ETag is not sent to the backend, and removing the cached copy does nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    internal sealed class SyncInfoSynchronizer : MetadataSynchronizerBase<SyncInfo>
    {
        private readonly ObjectTypeName _objectTypeName;

        public SyncInfoSynchronizer(ObjectTypeName objectTypeName, IOnlineBackend onlineBackend, DorvaLin.Core.Storage.Common.DatabaseHandler.IMetadataDatabaseHandler metadataDatabaseHandler) : base(onlineBackend, metadataDatabaseHandler)
        {
            _objectTypeName = objectTypeName;
        }

        protected override async Task<SyncInfo> LoadStoredObject()
        {
            return await MetadataDatabaseHandler.GetSyncInfo(_objectTypeName);
        }

        /// <summary>
        /// Sends only the object type and token; cachedEtag is not passed on.
        /// </summary>
        protected override async Task<SyncInfo> LoadOnline(string cachedEtag, CancellationToken? cancellationToken)
        {
            SyncInfo backendSyncInfo = await OnlineBackend.GetSyncInfo(_objectTypeName, cancellationToken);
             Logger.Info("successfully synced sync info");

            return backendSyncInfo;
        }

        protected override async Task StoreOffline(SyncInfo updatedObject)
        {
            await MetadataDatabaseHandler.StoreSyncInfo(updatedObject);
        }

        /// <summary>
        /// Completes at once without touching stored data, so the stored sync info stays in place.
        /// </summary>
        protected override async Task RemoveCachedObject()
        {
            await Task.FromResult((object) null);
        }
    }
}
