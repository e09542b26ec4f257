/*
 * Loads the current user's object for the base metadata loader. Stored data comes from the
 * repository's user-self storage and online data from the backend's GetUserSelf call. The class
 * only supplies these two sources; the base class, which is given the loader controller, decides
 * how they are used.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Metadata.Storage;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    internal class UserSelfMetadataLoader : CachePreferredMetadataLoader<CurrentUserObject>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;

        public UserSelfMetadataLoader(
            IMetadataLoaderController loaderController,
            IMetadataStorageRepository metadataStorageRepository,
            IOnlineBackend onlineBackend
            ) : base(loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
        }

        protected override IMetadataStorage<CurrentUserObject> GetStorage()
        {
            return _metadataStorageRepository.GetUserSelf();
        }

        /// <summary>
        /// The known etag and the cancellation token are forwarded unchanged, and the backend's
        /// result is returned as it is.
        /// </summary>
        protected override async Task<CurrentUserObject> LoadOnlineAsync(string knownEtag = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetUserSelf(knownEtag, cancellationToken);
        }
    }
}
