/*
 * Loads one kind of ETag-tagged metadata: it gets the metadata, optionally given an ETag already
 * known, refreshes it with a typed result, or clears it.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Metadata.Loading
{
    interface IMetadataLoader<TMetadata> where TMetadata : class, IETagObject
    {
        Task<TMetadata> GetAsync(string knownEtag = null, CancellationToken? cancellationToken = null);

        Task<MetadataLoaderRefreshResult<TMetadata>> RefreshAsync(CancellationToken? cancellationToken = null);

        Task ClearAsync();
    }
}
