/*
 * Gives the shared metadata loader base the two sources for the resource list. GetStorage returns
 * the local copy held by the storage repository, and LoadOnlineAsync fetches a fresh copy from the
 * online backend. The known etag and the optional cancellation token go to the backend unchanged,
 * so any conditional-request handling is left to the backend.
 */
using DorvaLin.Core.Storage.Metadata.Storage;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    internal class ResourcesMetadataLoader : CachePreferredMetadataLoader<PermissionOwnerList<ResourceObject>>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;

        public ResourcesMetadataLoader(IMetadataLoaderController loaderController,
            IMetadataStorageRepository metadataStorageRepository, IOnlineBackend onlineBackend) :
            base(loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
        }

        protected override IMetadataStorage<PermissionOwnerList<ResourceObject>> GetStorage()
        {
            // Unfiltered: the repository's plain resource storage, with no object-type
            // restriction.
            return _metadataStorageRepository.GetResources();
        }

        protected override async System.Threading.Tasks.Task<PermissionOwnerList<ResourceObject>> LoadOnlineAsync(string knownEtag = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetResources(knownEtag, cancellationToken);
        }
    }
}
