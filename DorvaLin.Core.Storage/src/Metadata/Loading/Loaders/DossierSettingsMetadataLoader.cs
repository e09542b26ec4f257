/*
 * Connects dossier settings to the CachePreferredMetadataLoader base by pairing the repository's
 * dossier settings store with an online fetch. The online request also depends on the server
 * feature set, which tells the backend call whether mixed list mappings may be requested. The ETag
 * and cancellation token pass through unchanged.
 */
namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    using System.Threading;
    using System.Threading.Tasks;

    using DorvaLin.Core.Storage.Metadata.Storage;

    using LorleRix.Backend;
    using LorleRix.Backend.Server.Feature;
    using LorleRix.DomainEntity.Settings;

    internal class DossierSettingsMetadataLoader : CachePreferredMetadataLoader<DossierSettingsObject>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;

        private readonly IOnlineBackend _onlineBackend;

        private readonly IServerFeatureSet _serverFeatureSet;

        public DossierSettingsMetadataLoader(
            IMetadataLoaderController loaderController,
            IMetadataStorageRepository metadataStorageRepository,
            IOnlineBackend onlineBackend,
            IServerFeatureSet serverFeatureSet) : base(loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
            _serverFeatureSet = serverFeatureSet;
        }

        protected override IMetadataStorage<DossierSettingsObject> GetStorage()
        {
            return _metadataStorageRepository.GetDossierSettings();
        }

        protected override async Task<DossierSettingsObject> LoadOnlineAsync(
            string knownEtag = null,
            CancellationToken? cancellationToken = null)
        {
            // The flag is read on every online load rather than once in the constructor, so each
            // request reflects what the feature set reports at that moment.
            var mixedListMappingsSupported = _serverFeatureSet.DossierSettingsEndpointSupportsMixedListMappings.IsAvailable;

            return await _onlineBackend.GetDossierSettings(mixedListMappingsSupported, knownEtag, cancellationToken);
        }
    }
}
