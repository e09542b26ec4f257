using System.Threading.Tasks;
using DorvaLin.Core.Storage.Files.Document.Cache;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Files.Document
{
    /// <summary>
    /// Keeps read-only and checked-out copies of a record's document apart, each in its own cache
    /// keyed by the record's GGUID.
    /// </summary>
    public sealed class DocumentFileRepository : IDocumentFileRepository
    {
        private readonly ReadOnlyDocumentFileCache _readOnlyDocumentFileCache;
        private readonly CheckedOutDocumentFileCache _checkedOutDocumentFileCache;

        public DocumentFileRepository(
            ReadOnlyDocumentFileCache readOnlyDocumentFileCache,
            CheckedOutDocumentFileCache checkedOutDocumentFileCache)
        {
            _readOnlyDocumentFileCache = readOnlyDocumentFileCache;
            _checkedOutDocumentFileCache = checkedOutDocumentFileCache;
        }

        /// <summary>
        /// Gets a <see cref="IDocumentFile"/> representing the document file for the given <paramref name="dataObject"/> (possibly still needs to be downloaded!).
        /// </summary>
        /// <param name="dataObject">The downloaded or not yet downloaded data object.</param>
        public async Task<IDocumentFile> GetReadOnlyFile(IDataObject dataObject)
        {
            return await _readOnlyDocumentFileCache.CreateOrGet(dataObject);
        }

        /// <summary>
        /// Gets a <see cref="IDocumentFile"/> representing the checked out document file for the given <paramref name="dataObject"/> (possibly still needs to be downloaded!).
        /// </summary>
        /// <param name="dataObject">The downloaded or not yet downloaded data object which is checked out.</param>
        public async Task<IDocumentFile> GetCheckedOutFile(IDataObject dataObject)
        {
            return await _checkedOutDocumentFileCache.CreateOrGet(dataObject);
        }

        /// <summary>
        /// Deletes the document files (both readonly as well as checked-out if existing) corresponding to the given <paramref name="dataObject"/>.
        /// </summary>
        public async Task DeleteDocumentFiles(IDataObject dataObject)
        {
            // The checked-out copy is removed first, then the read-only one. A record with neither
            // cached leaves storage untouched.
            await DeleteFile(_checkedOutDocumentFileCache, dataObject.GGUID);
            await DeleteFile(_readOnlyDocumentFileCache, dataObject.GGUID);
        }

        /// <summary>
        /// Invalidates the read-only file associated with the <paramref name="guid"/> and schedules it for download again.
        /// This also removes the cached instance of the <see cref="IDocumentFile"/>.
        /// </summary>
        public async Task InvalidateReadOnlyFile(GUID guid)
        {
            await DeleteFile(_readOnlyDocumentFileCache,guid);

            _readOnlyDocumentFileCache.Remove(guid);
        }

        /// <summary>
        /// Only acts on files the cache already holds. A GUID with no cached entry returns without
        /// deleting anything from storage.
        /// </summary>
        private async Task DeleteFile(DocumentFileCacheBase cache, GUID guid)
        {
            var file = cache.Get(guid);
            if (file == null)
            {
                return;
            }

            // First delete the underlying storage file BEFORE removing it from cache!
            await file.DeleteAsync();
            cache.Remove(guid);

            // reset state so it gets redownloaded!
            file.DownloadState = DocumentFileDownloadState.NotDownloaded;
        }
    }
}
