/*
 * Synchronizes groups limited to a given list of object type names, and runs only when the
 * permission-owners-by-object-type feature is available. Reading and fetching both pass the same
 * name list. Storing uses a separate object-type-aware store call, while removal clears groups
 * with the same call the plain groups synchronizer uses.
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
    internal sealed class GroupsWithObjectTypesSynchronizer : MetadataSynchronizerBase<PermissionOwnerList<GroupObject>>
    {
        /// <summary>
        /// Object type names that limit both the stored lookup and the online request. The list is
        /// kept as passed in.
        /// </summary>
        private readonly List<ObjectTypeName> _newObjectTypeNames;
        private readonly IFeatureSet _featureSet;

        public GroupsWithObjectTypesSynchronizer(IOnlineBackend onlineBackend, IMetadataDatabaseHandler metadataDatabaseHandler, List<ObjectTypeName> newObjectTypeNames, IFeatureSet featureSet) :
            base(onlineBackend, metadataDatabaseHandler)
        {
            _newObjectTypeNames = newObjectTypeNames;
            _featureSet = featureSet;
            }

        protected override bool IsActive
        {
            get
            {
                // When this feature is off, the base Run returns before it touches the database or
                // the backend, so none of the other overrides are called.
                return _featureSet.PermissionOwnersByObjectTypeFeature.IsAvailable;
            }
            }

        protected override async Task<PermissionOwnerList<GroupObject>> LoadStoredObject()
        {
            return await MetadataDatabaseHandler.GetGroups(_newObjectTypeNames);
        }

        protected override async Task<PermissionOwnerList<GroupObject>> LoadOnline(string cachedEtag, CancellationToken? cancellationToken)
        {
            var groups = await OnlineBackend.GetGroups(_newObjectTypeNames, cachedEtag, cancellationToken);
            Logger.Info("synced {0} accessible groups", groups?.Count);
            return groups;
        }

        protected override async Task StoreOffline(PermissionOwnerList<GroupObject> updatedObject)
        {
            await MetadataDatabaseHandler.StoreGroupsWithObjectTypes(updatedObject);
        }

        protected override async Task RemoveCachedObject()
        {
            await MetadataDatabaseHandler.RemoveGroups();
        }
    }
}
