/*
 * Keeps the list of users tied to a given set of object types in step between the online backend
 * and the metadata database. It is active only while the permission-owners-by-object-type feature
 * is available. Reading and fetching are filtered by the object type names given to the
 * constructor. Storing uses a separate handler method, while removal shares RemoveUsers with the
 * plain user list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    internal sealed class UsersWithObjectTypesSynchronizer : MetadataSynchronizerBase<PermissionOwnerList<UserObject>>
    {
        /// <summary>
        /// The caller's list is kept rather than copied, so later changes to it affect both the
        /// stored read and the online fetch.
        /// </summary>
        private readonly List<ObjectTypeName> _newObjectTypeNames;
        private readonly IFeatureSet _featureSet;

        public UsersWithObjectTypesSynchronizer(IOnlineBackend onlineBackend, DorvaLin.Core.Storage.Common.DatabaseHandler.IMetadataDatabaseHandler metadataDatabaseHandler, List<ObjectTypeName> newObjectTypeNames, IFeatureSet featureSet) : base(onlineBackend, metadataDatabaseHandler)
        {
            _newObjectTypeNames = newObjectTypeNames;
            _featureSet = featureSet;
        }

        protected override bool IsActive => _featureSet.PermissionOwnersByObjectTypeFeature.IsAvailable;

        protected override async Task<PermissionOwnerList<UserObject>> LoadStoredObject()
        {
            return await MetadataDatabaseHandler.GetUsers(_newObjectTypeNames);
        }

        /// <summary>
        /// Sends the object type names, cached ETag and token, and logs the count of users
        /// returned.
        /// </summary>
        protected override async Task<PermissionOwnerList<UserObject>> LoadOnline(string cachedEtag, CancellationToken? cancellationToken)
        {
            PermissionOwnerList<UserObject> backendUserList = await OnlineBackend.GetUsers(_newObjectTypeNames, cachedEtag, cancellationToken);
            Logger.Info("synced {0} accessible users", backendUserList.Count);
            return backendUserList;
        }

        protected override async Task StoreOffline(PermissionOwnerList<UserObject> updatedObject)
        {
            await MetadataDatabaseHandler.StoreUsersWithObjectTypes(updatedObject);
        }

        /// <summary>
        /// Uses the same removal call as UsersSynchronizer rather than one specific to object
        /// types.
        /// </summary>
        protected override async Task RemoveCachedObject()
        {
            await MetadataDatabaseHandler.RemoveUsers();
        }
    }
}
