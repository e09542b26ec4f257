/*
 * Synchronizes resources limited to a given list of object type names, and runs only when the
 * permission-owners-by-object-type feature is available. Reading and fetching both pass that list.
 * Storing uses an object-type-aware store call, and removal clears resources with the same call
 * the plain resources synchronizer uses.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using LorleRix.Backend.Interface;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    internal sealed class ResourcesWithObjectTypesSynchronizer : MetadataSynchronizerBase<PermissionOwnerList<ResourceObject>>
    {
        /// <summary>
        /// Limits both the stored lookup and the online request, so the cache and the backend are
        /// asked about the same object types.
        /// </summary>
        private readonly List<ObjectTypeName> _newObjectTypeNames;
        private readonly IFeatureSet _featureSet;

        public ResourcesWithObjectTypesSynchronizer(IOnlineBackend onlineBackend, IMetadataDatabaseHandler metadataDatabaseHandler, List<ObjectTypeName> newObjectTypeNames, IFeatureSet featureSet) :
            base(onlineBackend, metadataDatabaseHandler)
        {
            _newObjectTypeNames = newObjectTypeNames;
            _featureSet = featureSet;
        }

        protected override bool IsActive
        {
            get
            {
                // This is the same gate the groups-by-object-type synchronizer uses. When it is
                // off, Run ends before any load or store.
                return _featureSet.PermissionOwnersByObjectTypeFeature.IsAvailable;
            }
        }

        protected override Task<PermissionOwnerList<ResourceObject>> LoadStoredObject()
        {
            return MetadataDatabaseHandler.GetResources(_newObjectTypeNames);
        }

        protected override async Task<PermissionOwnerList<ResourceObject>> LoadOnline(string cachedEtag, CancellationToken? cancellationToken)
        {
            var resources = await OnlineBackend.GetResources(_newObjectTypeNames, cachedEtag, cancellationToken);
            Logger.Info("synced {0} accessible resources", resources.Count);
            return resources;
        }

        protected override async Task StoreOffline(PermissionOwnerList<ResourceObject> updatedObject)
        {
            await MetadataDatabaseHandler.StoreResourcesWithObjectTypes(updatedObject);
        }

        protected override async Task RemoveCachedObject()
        {
            // Removal is not limited by the name list. Access-right errors clear resources through
            // the same call the plain resources synchronizer uses.
            await MetadataDatabaseHandler.RemoveResources();
        }
    }
}
