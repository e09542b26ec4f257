/*
 * Does the same job for the Crafty app setting schemas: one override returns the matching local
 * store from the repository, and the other fetches the schemas from the online backend. Each
 * override makes a single call on an injected dependency, and no state is held beyond the two
 * references set in the constructor.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Metadata.Storage;
using LorleRix.Backend;
using LorleRix.DomainEntity.Crafty.Settings;

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    internal class CraftyAppSettingSchemasMetadataLoader : CachePreferredMetadataLoader<CraftyAppSettingSchemas>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;

        public CraftyAppSettingSchemasMetadataLoader(IMetadataLoaderController loaderController, IMetadataStorageRepository metadataStorageRepository, IOnlineBackend onlineBackend) : base(loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
        }

        protected override IMetadataStorage<CraftyAppSettingSchemas> GetStorage()
        {
            return _metadataStorageRepository.GetCraftyAppSettingSchemas();
        }

        /// <summary>
        /// Awaits the backend call and returns its result as is; a null known etag or cancellation
        /// token is passed through without a local default.
        /// </summary>
        protected override async Task<CraftyAppSettingSchemas> LoadOnlineAsync(string knownEtag = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetCraftyAppSettingSchemas(knownEtag, cancellationToken);
        }
    }
}
