/*
 * Fetches the current user's own record with the cached etag, logs success, and caches it in the
 * user self storage.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using DorvaLin.Core.Storage.Common.Backend;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
    internal sealed class UserSelfSynchronizer : MetadataSynchronizerBase<CurrentUserObject>
    {
        public UserSelfSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend) : base(onlineBackend, localBackend)
        {
        }

        protected override async Task<CurrentUserObject> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
        {
            // No feature gate overrides IsActive here, so the request is made whenever the base
            // class runs this synchronizer.
            var user = await OnlineBackend.GetUserSelf(cachedEtag, cancellationToken);
            Logger.Info("successfully synced user self");
            return user;
        }

        protected override IMetadataStorage<CurrentUserObject> GetMetadataStorage()
        {
            return MetadataStorages.GetUserSelf();
        }
    }
}
