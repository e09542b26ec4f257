/*
 * Keeps the full user list in step between the online backend and the metadata database. It
 * fetches with the cached ETag, stores the result, and removes it through the handler's user
 * methods.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    internal sealed class UsersSynchronizer : MetadataSynchronizerBase<PermissionOwnerList<UserObject>>
    {
        public UsersSynchronizer(IOnlineBackend onlineBackend, DorvaLin.Core.Storage.Common.DatabaseHandler.IMetadataDatabaseHandler metadataDatabaseHandler) : base(onlineBackend, metadataDatabaseHandler)
        { }

        protected override async Task<PermissionOwnerList<UserObject>> LoadStoredObject()
        {
            return await MetadataDatabaseHandler.GetUsers();
        }

        /// <summary>
        /// Logs the number of users returned; this reads Count on the result, so the backend must
        /// return a list rather than null.
        /// </summary>
        protected override async Task<PermissionOwnerList<UserObject>> LoadOnline(string cachedEtag, CancellationToken? cancellationToken)
        {
            PermissionOwnerList<UserObject> backendUserList = await OnlineBackend.GetUsers(cachedEtag, cancellationToken);
            Logger.Info("synced {0} users", backendUserList.Count);
            return backendUserList;
        }

        protected override async Task StoreOffline(PermissionOwnerList<UserObject> updatedObject)
        {
            await MetadataDatabaseHandler.StoreUsers(updatedObject);
        }

        protected override async Task RemoveCachedObject()
        {
            await MetadataDatabaseHandler.RemoveUsers();
        }
    }
}
