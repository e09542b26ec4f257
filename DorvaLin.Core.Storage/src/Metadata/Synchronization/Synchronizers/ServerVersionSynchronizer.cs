/*
 * Fetches the server version information with the cached etag, logs its Version, and caches it in
 * the server version storage.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using DorvaLin.Core.Storage.Common.Backend;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
    internal sealed class ServerVersionSynchronizer : MetadataSynchronizerBase<ServerVersionInformation>
    {
        public ServerVersionSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend) : base(onlineBackend, localBackend)
        {
        }

        protected override async Task<ServerVersionInformation> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
        {
            var serverVersion = await OnlineBackend.GetServerVersionInformation(cachedEtag, cancellationToken);
            // This reads Version from the result, so the backend must return an object here for
            // the log line to succeed.
            Logger.Info("successfully synced server version {0}", serverVersion.Version);
            return serverVersion;
        }

        protected override IMetadataStorage<ServerVersionInformation> GetMetadataStorage()
        {
            return MetadataStorages.GetServerVersion();
        }
    }
}
