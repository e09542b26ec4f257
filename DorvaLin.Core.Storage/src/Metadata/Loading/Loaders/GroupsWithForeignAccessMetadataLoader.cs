/*
 * Loads group metadata limited to a fixed set of object type names. The data comes either from a
 * storage that the repository selects by those names, or from the online backend queried with the
 * same names. The names are copied once in the constructor, so the storage lookup and the online
 * query always use the same list. Later changes to the caller's sequence do not reach this loader.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Metadata.Storage;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using NotSupportedOnBackendException = LorleRix.Backend.Exceptions.NotSupportedOnBackendException;

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    internal class GroupsWithForeignAccessMetadataLoader : CachePreferredMetadataLoader<PermissionOwnerList<GroupObject>>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;

        private readonly ObjectTypeName[] _foreignAccessObjectTypeNames;

        public GroupsWithForeignAccessMetadataLoader(
            IMetadataLoaderController loaderController,
            IMetadataStorageRepository metadataStorageRepository,
            IOnlineBackend onlineBackend,
            IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames)
            : base(loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
            // ToArray enumerates the sequence once here, so a lazy query passed in is not run
            // again on each load.
            _foreignAccessObjectTypeNames = foreignAccessObjectTypeNames.ToArray();
        }

        protected override IMetadataStorage<PermissionOwnerList<GroupObject>> GetStorage() =>
            _metadataStorageRepository.GetGroupsWithForeignAccess(_foreignAccessObjectTypeNames);

        protected override async Task<PermissionOwnerList<GroupObject>> LoadOnlineAsync(string knownEtag = null,
            CancellationToken? cancellationToken = null) =>
            await _onlineBackend.GetGroups(_foreignAccessObjectTypeNames, knownEtag, cancellationToken);
    }
}
