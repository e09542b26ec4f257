/*
 * Loads synchronization info for one object type, giving the shared metadata loader base a local
 * storage and an online fetch. The object type name is set at construction. It is used both to
 * pick the storage from the repository and to ask the backend, so the stored and fetched values
 * belong to the same type. Each type needs its own loader instance.
 */
using DorvaLin.Core.Storage.Metadata.Storage;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    internal class SyncInfoMetadataLoader : CachePreferredMetadataLoader<SyncInfo>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;
        /// <summary>
        /// Selects both the storage entry and the backend request; it is fixed for the loader's
        /// lifetime.
        /// </summary>
        private readonly ObjectTypeName _objectTypeName;

        public SyncInfoMetadataLoader(IMetadataLoaderController loaderController,
            IMetadataStorageRepository metadataStorageRepository, IOnlineBackend onlineBackend, ObjectTypeName objectTypeName) :
            base(loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
            _objectTypeName = objectTypeName;
        }

        protected override IMetadataStorage<SyncInfo> GetStorage()
        {
            return _metadataStorageRepository.GetSyncInfo(_objectTypeName);
        }

        protected override async System.Threading.Tasks.Task<SyncInfo> LoadOnlineAsync(string knownEtag = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetSyncInfo(_objectTypeName, knownEtag, cancellationToken);
        }
    }
}
