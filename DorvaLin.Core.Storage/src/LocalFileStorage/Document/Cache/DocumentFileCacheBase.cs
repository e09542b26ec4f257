/*
 * Caches document file objects per data object GUID through weak references within a session-aware
 * key-value cache. CreateOrGet returns the cached instance while it is still alive. Otherwise it
 * builds a new DocumentFile with the subclass's storage strategy and sets its download state from
 * whether the file exists on disk. Get only reads, and it returns null when the entry is missing
 * or has been collected.
 */
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Storage.LocalFileStorage.Document.Strategy;
using LorleRix.DomainEntity;
using System;
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.LocalFileStorage.Document.Cache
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
			string guid = dataObject.GGUID;
			IDocumentFile document = null;
			bool isWeakReferenceRetrieved = false;

			if (ContainsKey(guid))
			{
				// TryGetTarget fails when the document has been garbage-collected. A missing key
				// and a collected entry both lead to a new file below.
				isWeakReferenceRetrieved = this[guid].TryGetTarget(out document);
			}

			if (!isWeakReferenceRetrieved)
			{
				document = await CreateDocumentFile(dataObject);
				// The new weak reference replaces any dead one under the same key. The cache does
				// not keep the document alive, so callers must hold on to it.
				this[guid] = new WeakReference<IDocumentFile>(document);
			}

			return document;
		}

		public IDocumentFile Get(GUID guid)
		{
			IDocumentFile documentFile = null;

			if (ContainsKey(guid))
			{
				// When the target has been collected, documentFile stays null, so the caller gets
				// the same result as for an unknown GUID.
				this[guid].TryGetTarget(out documentFile);

				return documentFile;
			}

			return documentFile;
		}

		private async Task<IDocumentFile> CreateDocumentFile(IDataObject dataObject)
		{
			IDocumentFile documentFile = new DocumentFile(dataObject, StorageStrategy);
			await SetDownloadState(documentFile);
			return documentFile;
		}

		private static async Task SetDownloadState(IDocumentFile documentFile)
		{
			// A file that exists locally counts as DownloadedOnDevice. This check runs only once,
			// when the file object is created.
			bool isDocumentOffline = await documentFile.File.ExistsAsync();
			documentFile.DownloadState = isDocumentOffline
				? FileDownloadState.DownloadedOnDevice
				: FileDownloadState.NotDownloaded;
		}
	}
}
