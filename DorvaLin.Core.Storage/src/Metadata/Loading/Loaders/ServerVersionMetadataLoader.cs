/*
 * Supplies server version information to the shared metadata loader base. GetStorage returns the
 * repository's version storage, and LoadOnlineAsync asks the online backend for the same data. The
 * etag the caller already holds and the optional cancellation token go to the backend unchanged.
 * The class keeps no state beyond its two injected dependencies.
 */
using DorvaLin.Core.Storage.Metadata.Storage;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    internal class ServerVersionMetadataLoader : CachePreferredMetadataLoader<ServerVersionInformation>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;

        public ServerVersionMetadataLoader(IMetadataLoaderController loaderController,
            IMetadataStorageRepository metadataStorageRepository, IOnlineBackend onlineBackend) :
            base(loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
        }

        protected override IMetadataStorage<ServerVersionInformation> GetStorage()
        {
            return _metadataStorageRepository.GetServerVersion();
        }

        protected override async System.Threading.Tasks.Task<ServerVersionInformation> LoadOnlineAsync(string knownEtag = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetServerVersionInformation(knownEtag, cancellationToken);
        }
    }
}
