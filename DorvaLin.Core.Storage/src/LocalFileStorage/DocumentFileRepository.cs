/*
 * Gives out document files from two caches, one for read-only files and one for checked-out files,
 * and deletes them. Every deletion goes through DeleteFile, which only acts on a file that is
 * already in the given cache. For such a file it deletes the local content, removes the cache
 * entry and resets the file's download state, so anyone still holding that instance is told about
 * the change through its StateChanged event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.LocalFileStorage.Document.Cache;
using VelreRa.Storage;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using IOException = System.IO.IOException;

namespace DorvaLin.Core.Storage.LocalFileStorage
{
    public sealed class DocumentFileRepository : IDocumentFileRepository
    {
        private readonly ReadOnlyDocumentFileCache _readOnlyDocumentFileCache;
        private readonly CheckedOutDocumentFileCache _checkedOutDocumentFileCache;

        public DocumentFileRepository(ReadOnlyDocumentFileCache readOnlyDocumentFileCache, CheckedOutDocumentFileCache checkedOutDocumentFileCache) {
            _readOnlyDocumentFileCache = readOnlyDocumentFileCache;
            _checkedOutDocumentFileCache = checkedOutDocumentFileCache;
        }

        public async Task<IDocumentFile> GetReadOnlyFile(IDataObject dataObject) {
            return await _readOnlyDocumentFileCache.CreateOrGet(dataObject);
        }

        public async Task<IDocumentFile> GetCheckedOutFile(IDataObject dataObject) {
            return await _checkedOutDocumentFileCache.CreateOrGet(dataObject);
        }

        public async Task DeleteDocumentFiles(IDataObject dataObject) {
            // The checked-out copy is removed first and the read-only copy second. Both are keyed
            // by the same GGUID.
            await DeleteFile(_checkedOutDocumentFileCache, dataObject.GGUID);
            await DeleteFile(_readOnlyDocumentFileCache, dataObject.GGUID);
        }

        public async Task InvalidateReadOnlyFile(GUID guid) {
            await DeleteFile(_readOnlyDocumentFileCache, guid);
            // This runs even when DeleteFile found no cached file, so a missing entry ends the
            // same way as a deleted one.
            _readOnlyDocumentFileCache.Remove(guid);
        }

        private async Task DeleteFile(DocumentFileCacheBase cache, GUID guid) {
            var documentFile = cache.Get(guid);
            // A file that was never loaded into this cache is not deleted from storage here.
            if (documentFile == null){
                return;
            }

            await documentFile.DeleteAsync();
            cache.Remove(guid);
            documentFile.DownloadState = FileDownloadState.NotDownloaded;
        }
    }
}
