/*
 * Synchronizes the full group list between the online backend and the metadata database. Only the
 * load, fetch, store and remove steps live here; MetadataSynchronizerBase decides when each runs
 * and how backend errors are handled.
 */
using System.Threading.Tasks;
using LorleRix.Backend.Interface;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    internal sealed class GroupsSynchronizer : MetadataSynchronizerBase<PermissionOwnerList<GroupObject>>
    {
        public GroupsSynchronizer(IOnlineBackend onlineBackend, IMetadataDatabaseHandler metadataDatabaseHandler)
            : base(onlineBackend, metadataDatabaseHandler)
        {
        }

        protected override async Task<PermissionOwnerList<GroupObject>> LoadStoredObject()
        {
            return await MetadataDatabaseHandler.GetGroups();
        }

        protected override async Task<PermissionOwnerList<GroupObject>> LoadOnline(string cachedEtag, System.Threading.CancellationToken? cancellationToken)
        {
            var groups = await OnlineBackend.GetGroups(cachedEtag, cancellationToken);
            // Logs how many groups arrived. The list is then returned unchanged, and the base
            // class passes it to StoreOffline.
            Logger.Info("synced {0} groups", groups.Count);
            return groups;
        }

        protected override async Task StoreOffline(PermissionOwnerList<GroupObject> updatedObject)
        {
            await MetadataDatabaseHandler.StoreGroups(updatedObject);
        }

        protected override async Task RemoveCachedObject()
        {
            await MetadataDatabaseHandler.RemoveGroups();
        }
    }
}
