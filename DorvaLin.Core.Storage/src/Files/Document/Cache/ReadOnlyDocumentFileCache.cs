/*
 * Serves document files for reading and prefers a pending file over the cached download.
 * CreateOrGet asks the pending-file repository first. Otherwise it falls back to the base cache,
 * which stores files through the repository's DocumentView strategy. A cached download whose
 * recorded ETag differs from the data object's current ETag is deleted before it is returned.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Storage.Files.Document.Strategy;
using DorvaLin.Core.Storage.Files.Offline;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Files.Document.Cache
{
    public sealed class ReadOnlyDocumentFileCache : DocumentFileCacheBase
    {
        private readonly IStorageItemRepository _storageItemRepository;
        private readonly IPendingDocumentFileRepository _pendingDocumentFileRepository;

        protected override IDocumentStorageStrategy StorageStrategy => _storageItemRepository.DocumentView;

        public ReadOnlyDocumentFileCache(ISessionAwareCacheManager cacheManager, IStorageItemRepository storageItemRepository, IPendingDocumentFileRepository pendingDocumentFileRepository)
            : base(cacheManager)
        {
            _storageItemRepository = storageItemRepository;
            _pendingDocumentFileRepository = pendingDocumentFileRepository;
        }

        public override async Task<IDocumentFile> CreateOrGet(IDataObject dataObject)
        {
            // When a pending file is found, it is returned directly, so both the base cache and
            // the ETag check are skipped.
            var pendingFile = await _pendingDocumentFileRepository.GetPendingFileAsync(dataObject, "0");
            if (pendingFile != null)
                return pendingFile;

            var downloadedDocument = await base.CreateOrGet(dataObject);

            // A null ETag on the data object, or no downloaded ETag yet (not downloaded or still
            // downloading), skips the check, so the cached download is kept as is.
            if (dataObject.ETag != null && downloadedDocument.DownloadedEtag != null && !dataObject.ETag.Equals(downloadedDocument.DownloadedEtag))
            {
                // The ETags differ, so the cached content is outdated. It is deleted here, but the
                // same file object is still returned.
                await downloadedDocument.DeleteAsync();
            }

            return downloadedDocument;
        }
    }
}
