/*
 * Adapts the generic loader base class to country settings metadata by supplying two sources: the
 * local store, taken from the metadata storage repository, and a remote copy fetched from the
 * online backend. The loader controller goes straight to the base constructor, and the subclass
 * keeps only the repository and backend references.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Metadata.Storage;
using LorleRix.Backend;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    internal class CountrySettingsMetadataLoader : CachePreferredMetadataLoader<CountrySettingsObject>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;

        public CountrySettingsMetadataLoader(IMetadataLoaderController loaderController, IMetadataStorageRepository metadataStorageRepository, IOnlineBackend onlineBackend) : base(loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
        }

        protected override IMetadataStorage<CountrySettingsObject> GetStorage()
        {
            return _metadataStorageRepository.GetCountrySettings();
        }

        /// <summary>
        /// The known etag and the cancellation token are forwarded unchanged, so null defaults
        /// reach the backend as null and nothing is substituted here.
        /// </summary>
        protected override async Task<CountrySettingsObject> LoadOnlineAsync(string knownEtag = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetCountrySettings(knownEtag, cancellationToken);
        }
    }
}
