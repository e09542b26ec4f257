/*
 * Supplies the full group list to MetadataSynchronizerBase. It fetches the groups online with the
 * cached etag, and the base class stores them in the local group metadata storage.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using DorvaLin.Core.Storage.Common.Backend;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
    internal sealed class GroupsSynchronizer : MetadataSynchronizerBase<PermissionOwnerList<GroupObject>>
    {
        public GroupsSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend)
            : base(onlineBackend, localBackend)
        {
        }

        protected override async Task<PermissionOwnerList<GroupObject>> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
        {
            var retVal = await OnlineBackend.GetGroups(cachedEtag, cancellationToken);

            // This is reached only after a successful fetch. Backend exceptions bypass it and are
            // handled by the base class.
            Logger.Info("synced {0} groups", retVal.Count);

            return retVal;
        }

        protected override IMetadataStorage<PermissionOwnerList<GroupObject>> GetMetadataStorage()
        {
            return MetadataStorages.GetGroups();
        }
    }
}
