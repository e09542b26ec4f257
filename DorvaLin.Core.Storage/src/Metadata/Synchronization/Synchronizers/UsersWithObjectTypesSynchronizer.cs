/*
 * Fetches users limited to the given object type names, passing the cached etag, and caches them
 * in a foreign-access users storage chosen by the same names. It mirrors
 * ResourcesWithObjectTypesSynchronizer and reports itself active only when the
 * permission-owners-by-object-type feature is available.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using DorvaLin.Core.Storage.Common.Backend;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
    internal sealed class UsersWithObjectTypesSynchronizer : MetadataSynchronizerBase<PermissionOwnerList<UserObject>>
    {
        /// <summary>
        /// The list is held by reference, not copied, and used for both the request and the storage
        /// lookup, so both must see the same names.
        /// </summary>
        private readonly List<ObjectTypeName> _newObjectTypeNames;
        private readonly IFeatureSet _featureSet;

        protected override bool IsActive
        {
            get { return _featureSet.PermissionOwnersByObjectTypeFeature.IsAvailable; }
        }

        public UsersWithObjectTypesSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend, List<ObjectTypeName> newObjectTypeNames, IFeatureSet featureSet)
            : base(onlineBackend, localBackend)
        {
            _newObjectTypeNames = newObjectTypeNames;
            _featureSet = featureSet;
        }

        protected override async Task<PermissionOwnerList<UserObject>> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
        {
            var users = await OnlineBackend.GetUsers(_newObjectTypeNames, cachedEtag, cancellationToken);
            // The count is that of the filtered result returned for these names.
            Logger.Info("synced {0} accessible users", users.Count);
            return users;
        }

        protected override IMetadataStorage<PermissionOwnerList<UserObject>> GetMetadataStorage()
        {
            return MetadataStorages.GetUsersWithForeignAccess(_newObjectTypeNames);
        }
    }
}
