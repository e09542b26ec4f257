/*
 * Fetches the tag list with the cached etag and caches it in the tags storage. It reports itself
 * active only when the read-tags feature is available.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using DorvaLin.Core.Storage.Common.Backend;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
    internal sealed class TagListSynchronizer : MetadataSynchronizerBase<TagList>
    {
        private readonly IFeatureSet _featureSet;
        /// <summary>
        /// This is gated by IFeatureSet rather than by IServerFeatureSet, which the sync info and
        /// property synchronizers use.
        /// </summary>
        protected override bool IsActive
        {
            get { return _featureSet.ReadTagsFeature.IsAvailable; }
        }

        public TagListSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend, IFeatureSet featureSet)
            : base(onlineBackend, localBackend)
        {
            _featureSet = featureSet;
        }

        protected override async Task<TagList> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
        {
            var tagList = await OnlineBackend.GetTags(cachedEtag, cancellationToken);
            // Logged only after the request has completed.
            Logger.Info("successfully synced the tag list");
            return tagList;
        }

        protected override IMetadataStorage<TagList> GetMetadataStorage()
        {
            return MetadataStorages.GetTags();
        }
    }
}
