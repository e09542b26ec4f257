using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Storage.LocalFileStorage.Document.Strategy;
using LorleRix.DomainEntity;
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.LocalFileStorage.Document.Cache
{
	/// <summary>
	/// Cache for viewed documents; pending local files take precedence over cached copies.
	/// </summary>
	public sealed class ReadOnlyDocumentFileCache : DocumentFileCacheBase
	{
		private readonly IStorageItemRepository _storageItemRepository;
		private readonly IPendingDocumentFileRepository _pendingDocumentFileRepository;
		#region Constructor

		public ReadOnlyDocumentFileCache(ISessionAwareCacheManager cacheManager,
			IStorageItemRepository storageItemRepository, IPendingDocumentFileRepository pendingDocumentFileRepository)
			: base(cacheManager)
		{
			_storageItemRepository = storageItemRepository;
			_pendingDocumentFileRepository = pendingDocumentFileRepository;
		}

		#endregion

		#region Base class overrides

		protected override IDocumentStorageStrategy StorageStrategy => _storageItemRepository.DocumentView;

		public override async Task<IDocumentFile> CreateOrGet(IDataObject dataObject)
		{
			// priority given to pending documents, which may be different version/pages, etc.
			IDocumentFile pendingFile = await _pendingDocumentFileRepository.GetPendingFileAsync(dataObject);

			if (pendingFile != null)
			{
				return pendingFile;
			}

			IDocumentFile documentFile = await base.CreateOrGet(dataObject);

			// A null ETag on the data object, or no downloaded ETag yet, skips the check. Any
			// mismatch with the downloaded ETag deletes the local file, while the instance itself
			// stays cached and is returned.
			if (dataObject.ETag != null && documentFile.DownloadedEtag != null && !dataObject.ETag.Equals(documentFile.DownloadedEtag))
			{
				await documentFile.DeleteAsync();
			}

			return documentFile;
		}

		#endregion
	}
}
