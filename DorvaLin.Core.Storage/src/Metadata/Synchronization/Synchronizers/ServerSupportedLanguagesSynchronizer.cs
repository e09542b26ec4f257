/*
 * Fetches the list of languages the server supports, passing the cached etag, and caches it in the
 * server languages storage. It has no IsActive override and no logging.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common.Backend;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
    internal sealed class ServerSupportedLanguagesSynchronizer : MetadataSynchronizerBase<ServerSupportedLanguageList>
    {
        public ServerSupportedLanguagesSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend) : base(onlineBackend, localBackend)
        {
        }

        protected override async Task<ServerSupportedLanguageList> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
        {
            // The backend result is returned unchanged.
            return await OnlineBackend.GetServerSupportedLanguages(cachedEtag, cancellationToken);
        }

        protected override IMetadataStorage<ServerSupportedLanguageList> GetMetadataStorage()
        {
            return MetadataStorages.GetServerLanguages();
        }
    }
}
