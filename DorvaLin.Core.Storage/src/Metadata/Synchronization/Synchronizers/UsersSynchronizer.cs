/*
 * Fetches the full user permission owner list with the cached etag, logs its size, and caches it
 * in the users storage.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using DorvaLin.Core.Storage.Common.Backend;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
    internal sealed class UsersSynchronizer : MetadataSynchronizerBase<PermissionOwnerList<UserObject>>
    {
        public UsersSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend) : base(onlineBackend, localBackend)
        {
        }

        protected override async Task<PermissionOwnerList<UserObject>> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
        {
            // This overload takes no object type names; UsersWithObjectTypesSynchronizer uses the
            // filtered one.
            var users = await OnlineBackend.GetUsers(cachedEtag, cancellationToken);
            Logger.Info("synced {0} users", users.Count);
            return users;
        }

        protected override IMetadataStorage<PermissionOwnerList<UserObject>> GetMetadataStorage()
        {
            return MetadataStorages.GetUsers();
        }
    }
}
