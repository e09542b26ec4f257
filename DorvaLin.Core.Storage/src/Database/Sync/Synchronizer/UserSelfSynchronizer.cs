/*
 * Keeps the current user's own record in step between the online backend and the metadata
 * database. The overrides read, fetch with the cached ETag, store and remove that single record.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    internal sealed class UserSelfSynchronizer : MetadataSynchronizerBase<CurrentUserObject>
    {
        public UserSelfSynchronizer(IOnlineBackend onlineBackend, DorvaLin.Core.Storage.Common.DatabaseHandler.IMetadataDatabaseHandler metadataDatabaseHandler) : base(onlineBackend, metadataDatabaseHandler)
        { }

        protected override async Task<CurrentUserObject> LoadStoredObject()
        {
            return await MetadataDatabaseHandler.GetUserSelf();
        }

        /// <summary>
        /// Passes the cached ETag and optional token to the backend, logs success and returns the
        /// result unchanged.
        /// </summary>
        protected override async Task<CurrentUserObject> LoadOnline(string cachedEtag, CancellationToken? cancellationToken)
        {
            CurrentUserObject backendObject = await OnlineBackend.GetUserSelf(cachedEtag, cancellationToken);
            Logger.Info("successfully synced user self");
            return backendObject;
        }

        protected override async Task StoreOffline(CurrentUserObject updatedObject)
        {
            await MetadataDatabaseHandler.StoreUserSelf(updatedObject);
        }

        protected override async Task RemoveCachedObject()
        {
            await MetadataDatabaseHandler.RemoveUserSelf();
        }
    }
}
