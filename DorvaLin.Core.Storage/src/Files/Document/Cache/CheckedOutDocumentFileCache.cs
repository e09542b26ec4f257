/*
 * Supplies the document file cache for checked-out documents by pointing the base cache at the
 * repository's DocumentCheckout strategy, which decides where those files are stored.
 */
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Storage.Files.Document.Strategy;

namespace DorvaLin.Core.Storage.Files.Document.Cache
{
    public sealed class CheckedOutDocumentFileCache : DocumentFileCacheBase
    {
        private readonly IStorageItemRepository _storageItemRepository;

        public CheckedOutDocumentFileCache(
            ISessionAwareCacheManager cacheManager,
            IStorageItemRepository storageItemRepository) 
                : base(cacheManager)
        {
            _storageItemRepository = storageItemRepository;
        }

        protected override IDocumentStorageStrategy StorageStrategy
        {
            // Read from the repository on every access rather than stored in a field in the
            // constructor.
            get { return _storageItemRepository.DocumentCheckout; }
        }
    }
}
