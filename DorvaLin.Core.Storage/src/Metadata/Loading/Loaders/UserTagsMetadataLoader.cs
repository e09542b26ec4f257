/*
 * Loads the user tag list for the base metadata loader. Stored data comes from the repository's
 * user-tags storage and online data from the backend's GetAllUserTags call. The class holds no
 * state beyond the repository and the backend, and the loader controller is handed straight to the
 * base constructor.
 */
#region Using Directives

using LorleRix.DomainEntity.Tagging;
using LorleRix.Backend;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Metadata.Storage;

#endregion

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    internal sealed class UserTagsMetadataLoader : CachePreferredMetadataLoader<UserTagList>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;

        public UserTagsMetadataLoader(
            IMetadataLoaderController loaderController,
            IMetadataStorageRepository metadataStorageRepository,
            IOnlineBackend onlineBackend
            ) : base(loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
        }

        protected override IMetadataStorage<UserTagList> GetStorage()
        {
            return _metadataStorageRepository.GetUserTags();
        }

        /// <summary>
        /// The backend call gets the caller's known etag and cancellation token without change, and
        /// its result is returned directly.
        /// </summary>
        protected override async Task<UserTagList> LoadOnlineAsync(string knownEtag = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetAllUserTags(knownEtag, cancellationToken);
        }
    }
}
