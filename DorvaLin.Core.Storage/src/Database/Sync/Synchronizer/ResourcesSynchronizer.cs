/*
 * Synchronizes the full resource list between the online backend and the metadata database.
 * MetadataSynchronizerBase controls the order of load, fetch, store and removal, and the handling
 * of backend errors.
 */
using System.Threading.Tasks;
using LorleRix.Backend.Interface;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    internal sealed class ResourcesSynchronizer : MetadataSynchronizerBase<PermissionOwnerList<ResourceObject>>
    {
        public ResourcesSynchronizer(IOnlineBackend onlineBackend, IMetadataDatabaseHandler metadataDatabaseHandler)
            : base(onlineBackend, metadataDatabaseHandler)
        {
        }

        protected override Task<PermissionOwnerList<ResourceObject>> LoadStoredObject()
        {
             // The handler's task is returned without an await, so an OfflineNotFoundException
             // still surfaces inside the try in LoadCachedEtag and becomes an empty etag there.
             return MetadataDatabaseHandler.GetResources();
        }

        protected override async Task<PermissionOwnerList<ResourceObject>> LoadOnline(string cachedEtag, System.Threading.CancellationToken? cancellationToken)
        {
            var resources = await OnlineBackend.GetResources(cachedEtag, cancellationToken);
            Logger.Info("synced {0} resources", resources.Count);
            return resources;
        }

        protected override async Task StoreOffline(PermissionOwnerList<ResourceObject> updatedObject)
        {
             await MetadataDatabaseHandler.StoreResources(updatedObject);
        }

        protected override async Task RemoveCachedObject()
        {
            await MetadataDatabaseHandler.RemoveResources();
        }
    }
}
