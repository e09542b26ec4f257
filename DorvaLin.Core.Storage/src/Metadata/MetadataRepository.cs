/*
 * Loads crafty definitions through the loader repository and returns only the Definitions of the
 * loaded item. Any failure during loading reaches callers as MetadataUnavailableException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Storage.Metadata.Loading;

namespace DorvaLin.Core.Storage.Metadata
{
    internal class MetadataRepository : IMetadataRepository
    {
        private readonly IMetadataLoaderRepository _metadataLoaderRepository;

        public MetadataRepository(IMetadataLoaderRepository metadataLoaderRepository)
        {
            _metadataLoaderRepository = metadataLoaderRepository;
        }

        public async Task<CraftyDefinitions> GetCraftyDefinitionsAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Catching Exception also catches OperationCanceledException from the token, so a
            // cancellation reaches the caller wrapped as MetadataUnavailableException rather than
            // as a cancellation.
            try
            {
                return (await _metadataLoaderRepository.CraftyDefinitions.GetAsync(cancellationToken: cancellationToken)).Definitions;
            }
            catch (Exception exception)
            {
                throw new MetadataUnavailableException(exception);
            }
        }
    }
}
