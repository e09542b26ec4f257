/*
 * Keeps the tag list in step between the online backend and the metadata database. It is active
 * only while the read tags feature is available. Reads, stores and removals go through the
 * metadata handler's tag methods. The backend fetch takes only the cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    internal sealed class TagListSynchronizer : MetadataSynchronizerBase<TagList>
    {
        private readonly IFeatureSet _featureSet;

        public TagListSynchronizer(IOnlineBackend onlineBackend, DorvaLin.Core.Storage.Common.DatabaseHandler.IMetadataDatabaseHandler metadataDatabaseHandler, IFeatureSet featureSet) : base(onlineBackend, metadataDatabaseHandler)
        {
            _featureSet = featureSet;
        }

        /// <summary>
        /// Checked on each read of the property, so it follows changes to the feature set.
        /// </summary>
        protected override bool IsActive => _featureSet.ReadTagsFeature.IsAvailable;

        protected override async Task<TagList> LoadStoredObject()
        {
            return await MetadataDatabaseHandler.GetTags();
        }

        /// <summary>
        /// The cached ETag is not passed to the backend; only the optional token is.
        /// </summary>
        protected override async Task<TagList> LoadOnline(string cachedEtag, CancellationToken? cancellationToken)
        {
            TagList backendObject = await OnlineBackend.GetTags(cancellationToken);
            Logger.Info("successfully synced the tag list");
            return backendObject;
        }

        protected override async Task StoreOffline(TagList updatedObject)
        {
            await MetadataDatabaseHandler.StoreTags(updatedObject);
        }

        protected override async Task RemoveCachedObject()
        {
            await MetadataDatabaseHandler.RemoveTags();
        }
    }
}
