/*
 * Keeps document files for checked-out documents, cached by GUID. The shared base builds each file
 * with the repository's checkout storage strategy.
 */
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Storage.LocalFileStorage.Document.Cache;
using DorvaLin.Core.Storage.LocalFileStorage.Document.Strategy;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.LocalFileStorage.Document.Cache
{
	public sealed class CheckedOutDocumentFileCache : DocumentFileCacheBase
	{
		private readonly IStorageItemRepository _storageItemRepository;

		#region Constructor

		public CheckedOutDocumentFileCache(ISessionAwareCacheManager cacheManager, IStorageItemRepository storageItemRepository)
			: base(cacheManager)
		{
			_storageItemRepository = storageItemRepository;
		}

		#endregion

		#region Base class implementation

		/// <summary>
		/// This is read each time the base creates a document file, so new files use the strategy
		/// the repository holds at that moment.
		/// </summary>
		protected override IDocumentStorageStrategy StorageStrategy => _storageItemRepository.DocumentCheckout;

		#endregion
	}
}
