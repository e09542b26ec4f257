/*
 * Synchronizes the server version information between the online backend and the metadata
 * database. MetadataSynchronizerBase controls the order of the steps and the error handling.
 */
using System.Threading.Tasks;
using LorleRix.Backend.Interface;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    internal sealed class ServerVersionSynchronizer : MetadataSynchronizerBase<ServerVersionInformation>
    {
        public ServerVersionSynchronizer(IOnlineBackend onlineBackend, IMetadataDatabaseHandler metadataDatabaseHandler)
            : base(onlineBackend, metadataDatabaseHandler)
        {
        }

        protected override async Task<ServerVersionInformation> LoadStoredObject()
        {
            return await MetadataDatabaseHandler.GetServerVersionInformation();
        }

        protected override async Task<ServerVersionInformation> LoadOnline(string cachedEtag, System.Threading.CancellationToken? cancellationToken)
        {
            // No etag is passed, so the version is fetched and stored on every run, even though
            // the base class still reads the stored copy first.
            var serverVersion = await OnlineBackend.GetServerVersionInformation(cancellationToken);
            Logger.Info("successfully synced server version {0}", serverVersion.Version);
            return serverVersion;
        }

        protected override async Task StoreOffline(ServerVersionInformation updatedObject)
        {
            await MetadataDatabaseHandler.StoreServerVersionInformation(updatedObject);
        }

        protected override async Task RemoveCachedObject()
        {
            await MetadataDatabaseHandler.RemoveServerVersionInformation();
        }
    }
}
