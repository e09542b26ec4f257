/*
 * Loads product images from the local cache or the backend, scaled to a device-dependent pixel
 * limit, and falls back to a placeholder resource. A session-aware cache remembers products whose
 * backend image was not found, so later loads return the placeholder at once without a download.
 * LoadImage returns an image whose file task is lazy: the download or refresh in the base class
 * starts only when the task is evaluated. File names hold the GUID and the pixel size, so a
 * different size leads to a different cached file.
 */
using System.Threading.Tasks;
using VelreRa.Caching;
using VelreRa.Storage;
using VelreRa.Util;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Storage.LocalFileStorage;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Http.Exception;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service.ImageLoading
{
    public sealed class ProductImageLoader : ImageLoaderBase, IProductImageLoader
    {
        private const string FALLBACK_PRODUCT_IMAGE_RESOURCE_NAME = "product_placeholder";
        /// <summary>
        /// This value is in points. ImageMaxDimensionPixels converts it to pixels on each access
        /// through the base class.
        /// </summary>
        private static readonly double ImageMaxDimension = Dimensions.ProductCatalogImageMaxSize;
        private readonly IBackend _backend;
        /// <summary>
        /// Holds the GUIDs of products known to have no backend image; it is tied to the session
        /// cache manager.
        /// </summary>
        private readonly SessionAwareUniqueValueCache<GUID> _productsWithoutImagesCache;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        private int ImageMaxDimensionPixels => ConvertPointsToPixels(ImageMaxDimension);

        /// <summary>
        /// Path segments under local storage where product images are kept.
        /// </summary>
        protected override string[] StorageFolder { get; } = { "DataObjectImages", ObjectTypeNames.Product };

        public ProductImageLoader(IDeviceDependentSizeCalculator deviceDependentSizeCalculator,
            IStorageItemRepository storageItemRepository, IBackend backend,
            ISessionAwareCacheManager sessionAwareCacheManager, IDeviceInfoProvider deviceInfoProvider)
            : base(deviceDependentSizeCalculator, storageItemRepository)
        {
            _backend = backend;
            _deviceInfoProvider = deviceInfoProvider;
            _productsWithoutImagesCache = new SessionAwareUniqueValueCache<GUID>(sessionAwareCacheManager);
        }
        
        public async Task ClearCachedImageAsync(GUID productGuid)
        {
            // When offline, the cached file is kept, because no replacement could be downloaded.
            if (_deviceInfoProvider.NetworkConnectionAvailable)
            {
                string imageFileName = GetImageFileName(productGuid);
                await base.ClearCachedImageAsync(imageFileName);
            }
        }

        public ICrossImage LoadImage(GUID productGuid, bool refreshIfExists = false, IProgressTracker progressTracker = null)
        {
            string imageFileName = GetImageFileName(productGuid);
            // A known missing image skips the lazy file task and goes straight to the placeholder.
            if (_productsWithoutImagesCache.Contains(productGuid))
            {
                return CrossImage.FromResource(FALLBACK_PRODUCT_IMAGE_RESOURCE_NAME);
            }
            // AsyncLazy runs its factory at most once, so repeated reads of the file task share a
            // single download. The refreshIfExists choice is fixed here, when the image is built.
            var lazyImageFile = new AsyncLazy<ICrossPlatformFile>(() =>
                refreshIfExists
                    ? RefreshImageAsync(imageFileName, imageFile => LoadImageFromBackend(productGuid, imageFile), progressTracker) 
                    : LoadImageAsync(imageFileName, imageFile => LoadImageFromBackend(productGuid, imageFile), progressTracker)
            );
            // The placeholder resource is added after the file task as the alternative image.
            return new CrossImageBuilder().AddImageFileTask(() => lazyImageFile.Value).AddImageResource(FALLBACK_PRODUCT_IMAGE_RESOURCE_NAME).Build();
        }

        private async Task LoadImageFromBackend(GUID guid, ICrossPlatformFile outputFile)
        {
            try
            {
                // The GUID is removed before each download attempt, so a product that gains an
                // image later is fetched again. A not-found result puts it back.
                _productsWithoutImagesCache.Remove(guid);
                await _backend.DownloadDataObjectImage(ObjectTypeNames.Product, guid, outputFile, ImageMaxDimensionPixels, ImageMaxDimensionPixels);
            }
            catch (NoConnectionException)
            {
                // no connection
            }
            catch (NotFoundException)
            {
                // Only a not-found answer marks the product as imageless. The exception is
                // rethrown so the caller still sees the failure.
                _productsWithoutImagesCache.Add(guid);
                throw;
            }
        }

        /// <summary>
        /// With a limit of 300 pixels the name is "&lt;guid&gt;_300.png". Both cache lookup and
        /// clearing use this same name.
        /// </summary>
        private string GetImageFileName(GUID productGuid) => $"{productGuid}_{ImageMaxDimensionPixels}.png";
    }
}
