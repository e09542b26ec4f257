/*
 * Connects currency settings to the CachePreferredMetadataLoader base: GetStorage hands back the
 * repository's currency settings store, and LoadOnlineAsync requests the settings from the online
 * backend. The optional ETag and cancellation token are passed straight through, and the loader
 * controller goes only to the base constructor.
 */
namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    using System.Threading;
    using System.Threading.Tasks;

    using DorvaLin.Core.Storage.Metadata.Storage;

    using LorleRix.Backend;
    using LorleRix.DomainEntity.Settings;

    internal class CurrencySettingsMetadataLoader : CachePreferredMetadataLoader<CurrencySettingsObject>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;

        private readonly IOnlineBackend _onlineBackend;

        public CurrencySettingsMetadataLoader(
            IMetadataLoaderController loaderController,
            IMetadataStorageRepository metadataStorageRepository,
            IOnlineBackend onlineBackend) : base(loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
        }

        protected override IMetadataStorage<CurrencySettingsObject> GetStorage()
        {
            return _metadataStorageRepository.GetCurrencySettings();
        }

        protected override async Task<CurrencySettingsObject> LoadOnlineAsync(
            string knownEtag = null,
            CancellationToken? cancellationToken = null)
        {
            // Awaiting here lets backend exceptions pass out of this method unwrapped, and a null
            // knownEtag is forwarded as null.
            return await _onlineBackend.GetCurrencySettings(knownEtag, cancellationToken);
        }
    }
}
