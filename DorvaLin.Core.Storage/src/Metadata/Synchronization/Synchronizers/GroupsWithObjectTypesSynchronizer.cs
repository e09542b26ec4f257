/*
 * Syncs groups for a given list of object type names. Both the online request and the local
 * storage lookup take that same list. The feature set gates it: when permission owners by object
 * type are unavailable, the base Run returns before reading any storage or calling the backend.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Storage.Common.Backend;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
    internal sealed class GroupsWithObjectTypesSynchronizer : MetadataSynchronizerBase<PermissionOwnerList<GroupObject>>
    {
        private readonly List<ObjectTypeName> _newObjectTypeNames;
        private readonly IFeatureSet _featureSet;

        /// <summary>
        /// This is read on every Run, so availability is judged when each sync starts, not at
        /// construction.
        /// </summary>
        protected override bool IsActive
        {
            get { return _featureSet.PermissionOwnersByObjectTypeFeature.IsAvailable; }
        }

        public GroupsWithObjectTypesSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend,
            List<ObjectTypeName> newObjectTypeNames, IFeatureSet featureSet) : base(onlineBackend, localBackend)
        {
            _newObjectTypeNames = newObjectTypeNames;
            _featureSet = featureSet;
        }

        protected override async Task<PermissionOwnerList<GroupObject>> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
        {
            var retVal = await OnlineBackend.GetGroups(_newObjectTypeNames, cachedEtag, cancellationToken);

            // The null-conditional lets a null result be logged. The base class then keeps null in
            // memory and skips storing it.
            Logger.Info("synced {0} accessible groups", retVal?.Count);

            return retVal;
        }

        protected override IMetadataStorage<PermissionOwnerList<GroupObject>> GetMetadataStorage()
        {
            return MetadataStorages.GetGroupsWithForeignAccess(_newObjectTypeNames);
        }
    }
}
