/*
 * Resolves address images by GUID at full size or at list and expandable-list point sizes, falling
 * back to a named image resource. CreateImage builds a deferred load that goes through the base
 * class's file storage and may fetch the image from the backend. The session-aware GUID cache is
 * shared state: a backend failure adds the GUID, and any later backend attempt or cache clear
 * removes it. Backend access is gated by the feature flag and by connection quality for list
 * sizes, and refreshing requires a network connection.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using VelreRa.Caching;
using VelreRa.Storage;
using VelreRa.Util;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Storage.LocalFileStorage;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Http.Exception;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service.ImageLoading
{
    public class AddressImageLoader : ImageLoaderBase, IAddressImageLoader
    {
        private readonly IBackend _backend;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IFeatureSet _featureSet;
        /// <summary>
        /// Holds GUIDs whose last backend request raised a BackendException. While a GUID is in
        /// here, CreateImage returns the fallback resource without attempting any load.
        /// </summary>
        private readonly SessionAwareUniqueValueCache<GUID> _addressWithoutImageSessionAwareCache;

        /// <summary>
        /// Folder name passed to the base class for storing the downloaded image files.
        /// </summary>
        protected override string[] StorageFolder { get; } = {"AddressIcons"};

        public AddressImageLoader(IDeviceDependentSizeCalculator deviceDependentSizeCalculator, IStorageItemRepository storageItemRepository, IBackend backend, IDeviceInfoProvider deviceInfoProvider, IFeatureSet featureSet, ISessionAwareCacheManager sessionAwareCacheManager) : base(deviceDependentSizeCalculator, storageItemRepository)
        {
            _backend = backend;
            _deviceInfoProvider = deviceInfoProvider;
            _featureSet = featureSet;
            _addressWithoutImageSessionAwareCache = new SessionAwareUniqueValueCache<GUID>(sessionAwareCacheManager);
        }

        /// <summary>
        /// Full-size variant: no point size is given, so the file is "{guid}.png" and backend
        /// loading is always allowed.
        /// </summary>
        public ICrossImage CreateImage(GUID guid, string fallbackResourceName)
        {
            return CreateImage(guid, null, fallbackResourceName);
        }

        public ICrossImage CreateListImage(GUID guid, string fallbackResourceName)
        {
            return GetImageWithSize(guid, fallbackResourceName, Dimensions.ListIconAddressImageSize);
        }

        public ICrossImage CreateExpandableListImage(GUID guid, string fallbackResourceName)
        {
            return GetImageWithSize(guid, fallbackResourceName, Dimensions.ExpandableListIconSize);
        }

        /// <summary>
        /// When the feature is off, only the fallback resource is returned and the no-image cache
        /// is not consulted. Otherwise, backend loading is allowed only when the connection is at
        /// least 2G; on a slower link, only previously stored files can be shown.
        /// </summary>
        private ICrossImage GetImageWithSize(GUID guid, string fallbackResourceName, double size)
        {
            if (!_featureSet.AddressImageLoading.IsAvailable)
            {
                return CrossImage.FromResource(fallbackResourceName);
            }

            var allowLoadingFromBackend = CanDownloadListImages();

            return CreateImage(guid, size, fallbackResourceName, allowLoadingFromBackend);
        }

        /// <summary>
        /// Clears the list-size file and the full-size file. Each call also drops the GUID from the
        /// no-image cache, so the next CreateImage tries loading again.
        /// </summary>
        public async Task ClearCachedAsync(GUID guid)
        {
            await ClearCached(guid, Dimensions.ListIconAddressImageSize);
            await ClearCached(guid, null);
        }

        /// <summary>
        /// Does nothing without a network. The list-size image is refreshed only on a 2G-or-better
        /// connection, while the full-size image is refreshed whenever a network is available.
        /// </summary>
        public async Task RefreshCachedImageAsync(GUID dataObjectGuid)
        {
            if (!_deviceInfoProvider.NetworkConnectionAvailable)
            {
                return;
            }

            if (CanDownloadListImages())
            {
                await RefreshImageAsync(ImageFileName(dataObjectGuid, Dimensions.ListIconAddressImageSize), () => LoadImageFromBackend(dataObjectGuid, Dimensions.ListIconAddressImageSize));
            }

            await RefreshImageAsync(ImageFileName(dataObjectGuid, null), () => LoadImageFromBackend(dataObjectGuid, null));
        }

        /// <summary>
        /// A null fallback is replaced by an empty resource name before it is used.
        /// </summary>
        private ICrossImage CreateImage(GUID guid, double? iconPointSize, string fallbackResourceName, bool allowLoadingFromBackend = true)
        {
            var nonEmptyFallbackResourceName = fallbackResourceName ?? string.Empty;
            if (_addressWithoutImageSessionAwareCache.Contains(guid))
            {
                return CrossImage.FromResource(nonEmptyFallbackResourceName);
            }

            // The load is wrapped lazily, so nothing is read or downloaded until the built image
            // requests its file task.
            var lazyImageBitmapLoader = new AsyncLazy<ICrossPlatformFile>(() => LoadImage(guid, iconPointSize, allowLoadingFromBackend));

            return new CrossImageBuilder().AddImageFileTask(() => lazyImageBitmapLoader.Value).AddImageResource(nonEmptyFallbackResourceName).Build();
        }

        private Task<ICrossPlatformFile> LoadImage(GUID guid, double? iconPointSize, bool allowLoadingFromBackend)
        {
            return LoadImageAsync(ImageFileName(guid, iconPointSize), () =>
            {
                // Returning null from the factory means no stream is available, and the base
                // class's stored file is the only source.
                if (!allowLoadingFromBackend) return null;

                return LoadImageFromBackend(guid, iconPointSize);
            });
        }

        /// <summary>
        /// For example, a size of 40 gives "{guid}_40.png" and a null size gives "{guid}.png", so
        /// each size is stored in its own file.
        /// </summary>
        private string ImageFileName(GUID guid, double? iconPointSize)
        {
            if (iconPointSize == null)
            {
                return $"{guid}.png";
            }

            return $"{guid}_{iconPointSize}.png";
        }

        /// <summary>
        /// A NoConnectionException yields null but leaves the GUID out of the no-image cache, so a
        /// later call retries. A BackendException marks the GUID, so later CreateImage calls go
        /// straight to the fallback for this session.
        /// </summary>
        private async Task<Stream> LoadImageFromBackend(GUID guid, double? iconPointSize)
        {
            try
            {
                // should clear Cache since there is a Image, now
                _addressWithoutImageSessionAwareCache.Remove(guid);

                var image = await _backend.GetUserImage(guid, ConvertIconPointSizeToPixel(iconPointSize));
                return image?.Stream;
            }
            catch (NoConnectionException)
            {
                return null;
            }
            catch (BackendException)
            {
                _addressWithoutImageSessionAwareCache.Add(guid);

                return null;
            }
        }

        /// <summary>
        /// A null size passes null to the backend, which is how the full-size request is made.
        /// </summary>
        private int? ConvertIconPointSizeToPixel(double? iconPointSize)
        {
            if (iconPointSize == null)
            {
                return null;
            }

            return ConvertPointsToPixels(iconPointSize.Value);
        }

        private async Task ClearCached(GUID guid, double? iconPointSize)
        {
            // remove guid from cache
            _addressWithoutImageSessionAwareCache.Remove(guid);
            await ClearCachedImageAsync(ImageFileName(guid, iconPointSize));
        }

        private bool CanDownloadListImages()
        {
            return _deviceInfoProvider.IsNetworkConnectionAtLeast(NetworkConnectionType.TwoG);
        }
    }
}
