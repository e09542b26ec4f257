/*
 * Plugs address field relations into CachePreferredMetadataLoader. GetStorage supplies the stored
 * copy's slot from the storage repository, and LoadOnlineAsync fetches a fresh list from the
 * online backend. The base class, which receives the loader controller, decides when each of the
 * two is used.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using DorvaLin.Core.Storage.Metadata.Storage;

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    internal class AddressFieldRelationsMetadataLoader : CachePreferredMetadataLoader<AddressFieldRelationList>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;

        public AddressFieldRelationsMetadataLoader(IMetadataLoaderController loaderController, IMetadataStorageRepository metadataStorageRepository, IOnlineBackend onlineBackend)
            : base (loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
        }

        protected override IMetadataStorage<AddressFieldRelationList> GetStorage()
        {
            return _metadataStorageRepository.GetAddressFieldRelations();
        }

        /// <summary>
        /// The known ETag and the optional cancellation token are passed to the backend call
        /// unchanged, with no checks or defaults added here.
        /// </summary>
        protected override async Task<AddressFieldRelationList> LoadOnlineAsync(string knownEtag = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetAddressFieldRelations(knownEtag, cancellationToken);
        }
    }
}
