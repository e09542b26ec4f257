/*
 * Loads the users who have access to given object types, for the base metadata loader. One array
 * of object type names, fixed when the loader is built, selects both the stored list in the
 * repository and the list fetched through the backend's filtered GetUsers overload. Both sources
 * are therefore keyed by the same set of type names.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using LorleRix.Backend;
using DorvaLin.Core.Storage.Metadata.Storage;

#endregion

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    internal class UsersWithForeignAccessMetadataLoader : CachePreferredMetadataLoader<PermissionOwnerList<UserObject>>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;
        private readonly ObjectTypeName[] _foreignAccessObjectTypeNames;

        public UsersWithForeignAccessMetadataLoader(
            IMetadataLoaderController loaderController,
            IMetadataStorageRepository metadataStorageRepository,
            IOnlineBackend onlineBackend,
            IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames
            ) : base(loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
            // ToArray enumerates the given sequence once and keeps its own copy. Later changes to
            // the caller's collection therefore do not change which types this loader asks for. A
            // null sequence would throw here.
            _foreignAccessObjectTypeNames = foreignAccessObjectTypeNames.ToArray();
        }

        protected override IMetadataStorage<PermissionOwnerList<UserObject>> GetStorage()
        {
            // The same array is passed to the repository as to the backend, so stored and online
            // results describe the same type set.
            return _metadataStorageRepository.GetUsersWithForeignAccess(_foreignAccessObjectTypeNames);
        }

        protected override async Task<PermissionOwnerList<UserObject>> LoadOnlineAsync(string knownEtag = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            // This overload differs from the one in UsersMetadataLoader by the type-name filter.
            // The etag and cancellation token are forwarded unchanged.
            return await _onlineBackend.GetUsers(_foreignAccessObjectTypeNames, knownEtag, cancellationToken);
        }
    }
}
