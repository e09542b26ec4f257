/*
 * Fetches the full resource permission owner list with the cached etag, logs how many arrived, and
 * stores them in the resources metadata storage.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using DorvaLin.Core.Storage.Common.Backend;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
    internal sealed class ResourcesSynchronizer : MetadataSynchronizerBase<PermissionOwnerList<ResourceObject>>
    {
        public ResourcesSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend) : base(onlineBackend, localBackend)
        {
        }

        protected override async Task<PermissionOwnerList<ResourceObject>> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
        {
            // Unlike ResourcesWithObjectTypesSynchronizer, this request carries no object type
            // names.
            var resources = await OnlineBackend.GetResources(cachedEtag, cancellationToken);
            // The logged count is the size of the list the backend returned.
            Logger.Info("synced {0} resources", resources.Count);
            return resources;
        }

        protected override IMetadataStorage<PermissionOwnerList<ResourceObject>> GetMetadataStorage()
        {
            return MetadataStorages.GetResources();
        }
    }
}
