/*
 * Gives the shared metadata loader base the two sources for smart search settings. The stored copy
 * is taken from the metadata storage repository, and a fresh copy is requested from the online
 * backend. Both overrides are thin. The caller's known etag and optional cancellation token are
 * forwarded untouched, so comparison against the etag happens in the backend, not here.
 */
using DorvaLin.Core.Storage.Metadata.Storage;
using LorleRix.Backend;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    internal class SmartSearchSettingsMetadataLoader : CachePreferredMetadataLoader<SmartSearchSettingsObject>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;

        public SmartSearchSettingsMetadataLoader(IMetadataLoaderController loaderController,
            IMetadataStorageRepository metadataStorageRepository, IOnlineBackend onlineBackend) :
            base(loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
        }

        protected override IMetadataStorage<SmartSearchSettingsObject> GetStorage()
        {
            return _metadataStorageRepository.GetSmartSearchSettings();
        }

        protected override async System.Threading.Tasks.Task<SmartSearchSettingsObject> LoadOnlineAsync(string knownEtag = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetSmartSearchSettings(knownEtag, cancellationToken);
        }
    }
}
