/*
 * Caches document files per object identifier as weak references, so an unused file can be
 * collected and is rebuilt on the next request. CreateOrGet returns a live cached file or builds
 * one with the subclass's storage strategy, sets its download state from whether its file exists,
 * and stores it. Get only reads the cache.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Files.Document.Strategy;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Backend.Caching;

namespace DorvaLin.Core.Storage.Files.Document.Cache
{
    public abstract class DocumentFileCacheBase : SessionAwareKeyValueCache<GUID, WeakReference<IDocumentFile>>
    {
        protected abstract IDocumentStorageStrategy StorageStrategy { get; }

        protected DocumentFileCacheBase(ISessionAwareCacheManager cacheManager)
            : base(cacheManager)
        {
        }


        public virtual async Task<IDocumentFile> CreateOrGet(IDataObject dataObject)
        {
            string guid = ((IReferableObject)dataObject).GGUID;
            IDocumentFile df;
            // A key whose target has been collected falls through to the else branch, and its
            // stale entry is replaced.
            if (ContainsKey(guid) && this[guid].TryGetTarget(out df))
            {
                return df;
            }
            else
            {
                df = await CreateDocumentFile(dataObject);
                this[guid] = new WeakReference<IDocumentFile>(df);
                return df;
            }
        }

        public IDocumentFile Get(GUID guid)
        {
            IDocumentFile documentFile = null;
            if (ContainsKey(guid))
            {
                // A collected target leaves documentFile null, so a stale entry returns null just
                // as a missing key does.
                this[guid].TryGetTarget(out documentFile);
                return documentFile;
            }
            else
            {
                return documentFile;
            }
        }

        private async Task<IDocumentFile> CreateDocumentFile(IDataObject dataObject)
        {
            var documentFile = new DocumentFile(dataObject, StorageStrategy);
            // The state is set before the file is cached or returned, so callers never get a file
            // whose download state is unset.
            await SetDownloadState(documentFile);
            return documentFile;
        }

        private static async Task SetDownloadState(IDocumentFile documentFile)
        {
            bool downloaded = await documentFile.File.ExistsAsync();
            documentFile.DownloadState = downloaded ? DocumentFileDownloadState.Downloaded : DocumentFileDownloadState.NotDownloaded;
        }
    }
}
