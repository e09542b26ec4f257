/*
 * Connects general settings to the CachePreferredMetadataLoader base: GetStorage returns the
 * repository's general settings store, and LoadOnlineAsync fetches the settings from the online
 * backend. The loader controller goes only to the base constructor, and the ETag and cancellation
 * token reach the backend untouched.
 */
namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    using System.Threading;
    using System.Threading.Tasks;

    using DorvaLin.Core.Storage.Metadata.Storage;

    using LorleRix.Backend;
    using LorleRix.DomainEntity.Settings;

    internal class GeneralSettingsMetadataLoader : CachePreferredMetadataLoader<GeneralSettingsObject>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;

        private readonly IOnlineBackend _onlineBackend;

        public GeneralSettingsMetadataLoader(
            IMetadataLoaderController loaderController,
            IMetadataStorageRepository metadataStorageRepository,
            IOnlineBackend onlineBackend) : base(loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
        }

        protected override IMetadataStorage<GeneralSettingsObject> GetStorage()
        {
            return _metadataStorageRepository.GetGeneralSettings();
        }

        protected override async Task<GeneralSettingsObject> LoadOnlineAsync(
            string knownEtag = null, CancellationToken? cancellationToken = null)
        {
            // Awaiting here lets backend exceptions leave this method unwrapped, and a null
            // knownEtag is forwarded as null.
            return await _onlineBackend.GetGeneralSettings(knownEtag, cancellationToken);
        }
    }
}
