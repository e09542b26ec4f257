/*
 * Loads the full user list, a PermissionOwnerList of UserObject, for the base metadata loader.
 * Stored data comes from the repository's Users storage and online data from the backend's
 * GetUsers overload that takes no type names. The same list type is also loaded by the
 * foreign-access loader, which filters by object types.
 */
#region Using Directives

using LorleRix.DomainEntity;
using LorleRix.Backend;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Metadata.Storage;

#endregion

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    internal class UsersMetadataLoader : CachePreferredMetadataLoader<PermissionOwnerList<UserObject>>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;

        public UsersMetadataLoader(
            IMetadataLoaderController loaderController,
            IMetadataStorageRepository metadataStorageRepository,
            IOnlineBackend onlineBackend
            ) : base(loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
        }

        protected override IMetadataStorage<PermissionOwnerList<UserObject>> GetStorage()
        {
            return _metadataStorageRepository.GetUsers();
        }

        /// <summary>
        /// The known etag and the cancellation token go to the backend unchanged. The request
        /// carries no object-type filter, so the whole user list is fetched.
        /// </summary>
        protected override async Task<PermissionOwnerList<UserObject>> LoadOnlineAsync(string knownEtag = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetUsers(knownEtag, cancellationToken);
        }
    }
}
