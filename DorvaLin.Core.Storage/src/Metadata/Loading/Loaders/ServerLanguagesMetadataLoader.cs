/*
 * Supplies the server's supported-language list to the shared metadata loader base. The local copy
 * comes from the storage repository, and a fresh copy comes from the online backend. Neither
 * override adds logic of its own. The known etag and the cancellation token reach the backend as
 * received; when left at their defaults, both are null.
 */
using DorvaLin.Core.Storage.Metadata.Storage;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    internal class ServerLanguagesMetadataLoader : CachePreferredMetadataLoader<ServerSupportedLanguageList>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;

        public ServerLanguagesMetadataLoader(IMetadataLoaderController loaderController,
            IMetadataStorageRepository metadataStorageRepository, IOnlineBackend onlineBackend) :
            base(loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
        }

        protected override IMetadataStorage<ServerSupportedLanguageList> GetStorage()
        {
            return _metadataStorageRepository.GetServerLanguages();
        }

        protected override async System.Threading.Tasks.Task<ServerSupportedLanguageList> LoadOnlineAsync(string knownEtag = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetServerSupportedLanguages(knownEtag, cancellationToken);
        }
    }
}
