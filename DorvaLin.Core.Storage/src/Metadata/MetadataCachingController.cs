/*
 * Gives callers two controls over the metadata caches by passing each to an injected collaborator.
 * Turning off automatic updates hands back the disposable from the update controller, and a forced
 * update awaits the synchronizer. The file also defines the result type for a synchronization,
 * which pairs a success flag with the synchronized definitions.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Metadata.Loading;

namespace DorvaLin.Core.Storage.Metadata
{
    internal class MetadataCachingController : IMetadataCachingController
    {
        private readonly IMetadataUpdateController _metadataUpdateController;
        private readonly IMetadataSynchronizer _metadataSynchronizer;

        public MetadataCachingController(IMetadataUpdateController metadataUpdateController, IMetadataSynchronizer metadataSynchronizer)
        {
            _metadataUpdateController = metadataUpdateController;
            _metadataSynchronizer = metadataSynchronizer;
        }

        /// <summary>
        /// The handle comes straight from the update controller, and what disposing it does is
        /// decided there.
        /// </summary>
        public IDisposable DisableAutomaticCacheUpdates() => _metadataUpdateController.DisableBackgroundUpdates();

        public async Task UpdateCachesAsync()
        {
            await _metadataSynchronizer.SynchronizeAsync();
        }
    }

    /// <summary>
    /// The constructor stores both values as given, so CraftyDefinitions can be set even when
    /// Success is false.
    /// </summary>
    public class MetadataSynchronizationResult
    {
        public bool Success { get; }
        public SynchronizedCraftyDefinitions CraftyDefinitions { get; }

        public MetadataSynchronizationResult(bool success, SynchronizedCraftyDefinitions craftyDefinitions)
        {
            Success = success;
            CraftyDefinitions = craftyDefinitions;
        }
    }
}
