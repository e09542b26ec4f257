/*
 * Fetches the sync info of one object type, passing the cached etag, and caches it in that type's
 * sync info storage. It reports itself active only when the server exposes the sync info endpoint.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using DorvaLin.Core.Storage.Common.Backend;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
    internal sealed class SyncInfoSynchronizer : MetadataSynchronizerBase<SyncInfo>
    {
        /// <summary>
        /// This name picks both the request and the per-type storage.
        /// </summary>
        private readonly ObjectTypeName _objectTypeName;
        private readonly IServerFeatureSet _serverFeatureSet;
        /// <summary>
        /// The getter reads the server feature set each time, so it always reflects the current
        /// endpoint availability.
        /// </summary>
        protected override bool IsActive
        {
            get { return _serverFeatureSet.SyncInfoEndpoint.IsAvailable; }
        }

        public SyncInfoSynchronizer(ObjectTypeName objectTypeName, IOnlineBackend onlineBackend, ILocalBackend localBackend, IServerFeatureSet serverFeatureSet) : base(onlineBackend, localBackend)
        {
            _objectTypeName = objectTypeName;
            _serverFeatureSet = serverFeatureSet;
        }

        protected override async Task<SyncInfo> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
        {
            return await OnlineBackend.GetSyncInfo(_objectTypeName, cachedEtag, cancellationToken);
        }

        protected override IMetadataStorage<SyncInfo> GetMetadataStorage()
        {
            return MetadataStorages.GetSyncInfo(_objectTypeName);
        }
    }
}
