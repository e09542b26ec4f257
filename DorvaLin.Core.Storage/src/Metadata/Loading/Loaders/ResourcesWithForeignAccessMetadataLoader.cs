/*
 * Loads resources limited to a fixed set of foreign-access object type names, using the same
 * storage-plus-online pair as the unfiltered resource loader. The type names are copied into an
 * array once, at construction. That one array keys both the local storage lookup and the online
 * request, so the stored and fetched lists describe the same set of types.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Storage.Metadata.Storage;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    internal class ResourcesWithForeignAccessMetadataLoader : CachePreferredMetadataLoader<PermissionOwnerList<ResourceObject>>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;
        private readonly ObjectTypeName[] _foreignAccessObjectTypeNames;

        public ResourcesWithForeignAccessMetadataLoader(IMetadataLoaderController loaderController,
            IMetadataStorageRepository metadataStorageRepository, IOnlineBackend onlineBackend,
            IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames) :
            base(loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
            // ToArray enumerates the sequence once here, so a lazy source or a later change to the
            // caller's sequence cannot give storage and backend different type sets. A null
            // sequence throws ArgumentNullException at construction.
            _foreignAccessObjectTypeNames = foreignAccessObjectTypeNames.ToArray();
        }

        protected override IMetadataStorage<PermissionOwnerList<ResourceObject>> GetStorage()
        {
            return _metadataStorageRepository.GetResourcesWithForeignAccess(_foreignAccessObjectTypeNames);
        }

        protected override async System.Threading.Tasks.Task<PermissionOwnerList<ResourceObject>> LoadOnlineAsync(string knownEtag = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            // Uses the backend overload that takes type names, with the same array that selected
            // the storage above.
            return await _onlineBackend.GetResources(_foreignAccessObjectTypeNames, knownEtag, cancellationToken);
        }
    }
}
