/*
 * Provides product images downloaded from the backend at a device-dependent maximum pixel size.
 * Each image is stored as its own file in the product image folder, with a bundled placeholder as
 * the fallback layer. Products that the backend reports as not found are recorded in a
 * session-aware set. Later LoadImage calls for those products return the placeholder directly,
 * with no storage or network access.
 */
using VelreRa.Caching;
using VelreRa.Storage;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Storage.LocalFileStorage;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.Items
{
    public sealed class ProductImageProvider : CachedImageProviderBase, IProductImageProvider
    {
        private const string FALLBACK_PRODUCT_IMAGE_RESOURCE_NAME = "product_placeholder";

        private static readonly double ImageMaxDimension = Dimensions.ProductCatalogImageMaxSize;
        private readonly IBackend _backend;
        private readonly SessionAwareUniqueValueCache<GUID> _productsWithoutImagesCache;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        /// <summary>
        /// Recomputed on each access; it feeds both the file name and the download size, so the two
        /// always agree.
        /// </summary>
        private int ImageMaxDimensionPixels => ConvertPointsToPixels(ImageMaxDimension);

        protected override string[] StorageFolder { get; } = new string[] { "DataObjectImages", ObjectTypeNames.Product };

        public ProductImageProvider(IDeviceDependentSizeCalculator deviceDependentSizeCalculator, IStorageItemRepository storageItemRepository,
            IBackend backend, ISessionAwareCacheManager sessionAwareCacheManager, IDeviceInfoProvider deviceInfoProvider) :
            base(deviceDependentSizeCalculator, storageItemRepository)
        {
            _backend = backend;
            _deviceInfoProvider = deviceInfoProvider;
            _productsWithoutImagesCache = new SessionAwareUniqueValueCache<GUID>(sessionAwareCacheManager);
        }

        /// <summary>
        /// Without a network connection nothing is removed and the stored file stays in place.
        /// </summary>
        public async Task ClearCachedImageAsync(GUID productGuid)
        {
            if (_deviceInfoProvider.NetworkConnectionAvailable)
            {
                var imageFileName = GetImageFileName(productGuid);
                await base.ClearCachedImageAsync(imageFileName);
            }
        }

        public ICrossImage LoadImage(GUID productGuid, bool refreshIfExists = false, IProgressTracker progressTracker = null)
        {
            var imageFileName = GetImageFileName(productGuid);

            // Checked before any loader is built, so a product known to lack an image costs no
            // file lookup.
            if (_productsWithoutImagesCache.Contains(productGuid))
            {
                return new CrossImage(FALLBACK_PRODUCT_IMAGE_RESOURCE_NAME);
            }

            return new CrossImageBuilder().AddImageFileTask(() =>
            {
                if (refreshIfExists)
                {
                    // refreshIfExists selects RefreshImageAsync over LoadImageAsync. Both get the
                    // same callback, which downloads into the file supplied by the base class.
                    return RefreshImageAsync(imageFileName, (imageFile) => LoadImageFromBackend(productGuid, imageFile), progressTracker);
                }
                else
                {
                    return LoadImageAsync(imageFileName, (imageFile) => LoadImageFromBackend(productGuid, imageFile), progressTracker);
                }
            }).AddImageResource(FALLBACK_PRODUCT_IMAGE_RESOURCE_NAME).Build();
        }

        private async Task LoadImageFromBackend(GUID guid, ICrossPlatformFile outputFile)
        {
            try
            {
                // Cleared before the attempt; a not-found result below adds the guid back.
                _productsWithoutImagesCache.Remove(guid);
                // A connection failure is swallowed here and leaves the guid out of the set, so a
                // later call tries again.
                await _backend.DownloadDataObjectImage(ObjectTypeNames.Product, guid, outputFile, ImageMaxDimensionPixels, ImageMaxDimensionPixels);
            }
            catch (NoConnectionException)
            {
                //Ignore - bad Connection during image download is expected, no error handling necessary
            }
            catch (NotFoundException)
            {
                // Recorded before rethrowing, so the exception still reaches the caller while
                // later LoadImage calls skip straight to the placeholder.
                _productsWithoutImagesCache.Add(guid);
                throw;
            }
        }

        private string GetImageFileName(GUID productGuid)
        {
            // Example: a maximum of 512 pixels gives "<guid>_512.png". A different device scale
            // yields another name, so sizes never overwrite one another.
            return $"{productGuid}_{ImageMaxDimensionPixels}.png";
        }
    }
}
