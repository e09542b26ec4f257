/*
 * Supplies address images to image builders, caching downloaded files under the AddressIcons
 * folder and remembering addresses the backend failed to serve. Each public add method first
 * checks the address-image feature and the no-image set, then registers a deferred load with the
 * builder. That load reads the cached file and downloads from the backend only when allowed. A
 * BackendException adds the address to a session-aware set guarded by a reader-writer lock, so
 * later add calls skip it until a new backend attempt or a cache clear removes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Storage;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Storage.Files;
using DorvaLin.Core.Storage.Files.Resources;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.Items
{
    public class AddressImageProvider : CachedImageProviderBase, IAddressImageProvider
    {
        #region fields

        private readonly IDeviceDependentSizeCalculator _deviceDependentSizeCalculator;
        private readonly IBackend _backend;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IFeatureSet _featureSet;

        private readonly ReaderWriterLockSlim _addressWithoutImageCacheLock;
        /// <summary>
        /// Holds addresses whose last backend request raised a BackendException. While an address
        /// is in this set, both add paths return without registering any task.
        /// </summary>
        private readonly SessionAwareUniqueValueCache<GUID> _addressWithoutImageSessionAwareCache;

        #endregion

        protected override string[] StorageFolder { get; } = {
            "AddressIcons"
        };

        public AddressImageProvider(IDeviceDependentSizeCalculator deviceDependentSizeCalculator,
            IStorageItemRepository storageItemRepository,
            IBackend backend, IDeviceInfoProvider deviceInfoProvider,
            IFeatureSet featureSet,
            ISessionAwareCacheManager sessionAwareCacheManager) : base(storageItemRepository)
        {
            _deviceDependentSizeCalculator = deviceDependentSizeCalculator;
            _backend = backend;
            _deviceInfoProvider = deviceInfoProvider;
            _featureSet = featureSet;

            _addressWithoutImageCacheLock = new ReaderWriterLockSlim();
            _addressWithoutImageSessionAwareCache =
                new SessionAwareUniqueValueCache<GUID>(sessionAwareCacheManager);
        }

        public void AddImageToBuilder(CrossImageBuilder imageBuilder, GUID guid, bool refreshCached = false,
            IProgressTracker progressTracker = null)
        {
            // Runs only when the builder invokes it. The full-size image (no size) may always come
            // from the backend, and the tracker is finished in finally, so a failed refresh or
            // load still ends it.
            async Task<ICrossPlatformFile> LoadImageTask()
            {
                progressTracker?.Start();
                try
                {
                    if (refreshCached)
                    {
                        await RefreshCachedImageAsync(guid);
                    }

                    return await LoadImageAsync(guid, null, true);
                }
                finally
                {
                    progressTracker?.Finish();
                }
            }

            // Checked when the task is registered, not when it runs, so a task added before the
            // address is marked still loads.
            if (!_featureSet.AddressImageLoading.IsAvailable || IsAddressWithoutImage(guid))
                return;

            imageBuilder.AddImageFileTask(LoadImageTask);
        }

        public void AddListImageToBuilder(CrossImageBuilder imageBuilder, GUID guid)
        {
            AddListImageToBuilder(imageBuilder, guid, Dimensions.ListIconAddressImageSize);
        }

        public void AddExpandableListImageToBuilder(CrossImageBuilder imageBuilder, GUID guid)
        {
            AddListImageToBuilder(imageBuilder, guid, Dimensions.ExpandableListIconSize);
        }

        private void AddListImageToBuilder(CrossImageBuilder imageBuilder, GUID guid, double? imageSize)
        {
            if (!_featureSet.AddressImageLoading.IsAvailable || IsAddressWithoutImage(guid))
                return;

            // Evaluated now and captured by value, so a later network change does not affect this
            // task. On a metered connection a missing list image yields null instead of being
            // downloaded.
            bool allowLoadingFromBackend = CanDownloadListImages();

            imageBuilder.AddImageFileTask(
                () => LoadImageAsync(guid, imageSize, allowLoadingFromBackend),
                CrossImageLoaderFlags.None);
        }

        /// <summary>
        /// Clears the list-size and full-size files. Each clear also drops the address from the
        /// no-image set, so the next request may try the backend again.
        /// </summary>
        public async Task ClearCachedAsync(GUID guid)
        {
            await ClearCached(guid, Dimensions.ListIconAddressImageSize);
            await ClearCached(guid, null);
        }

        /// <summary>
        /// Without a network nothing is refreshed. The list-size file is refreshed only on an
        /// unmetered connection, and the full-size file whenever any connection exists.
        /// </summary>
        private async Task RefreshCachedImageAsync(GUID dataObjectGuid)
        {
            if (!_deviceInfoProvider.NetworkConnectionAvailable)
                return;

            if (CanDownloadListImages())
            {
                await RefreshImageAsync(ImageFileName(dataObjectGuid, Dimensions.ListIconAddressImageSize),
                    () => LoadImageFromBackend(dataObjectGuid, Dimensions.ListIconAddressImageSize));
            }
            await RefreshImageAsync(ImageFileName(dataObjectGuid, null),
                () => LoadImageFromBackend(dataObjectGuid, null));
        }

        /// <summary>
        /// Reads the cached file of the size; on a cache miss it is downloaded only when allowed.
        /// </summary>
        private Task<ICrossPlatformFile> LoadImageAsync(GUID guid, double? iconPointSize, bool allowLoadingFromBackend)
        {
            return LoadImageAsync(ImageFileName(guid, iconPointSize), () => allowLoadingFromBackend
                ? LoadImageFromBackend(guid, iconPointSize)
                : Task.FromResult<Stream>(null));
        }

        /// <summary>
        /// Example: a null size gives "{guid}.png" and size 40 gives "{guid}_40.png". The double is
        /// formatted with the current culture, so 40.5 may appear as "40,5".
        /// </summary>
        private string ImageFileName(GUID guid, double? iconPointSize)
        {
            if (iconPointSize == null)
            {
                return $"{guid}.png";
            }
            return $"{guid}_{iconPointSize}.png";
        }

        private async Task<Stream> LoadImageFromBackend(GUID guid, double? iconPointSize)
        {
            try
            {
                // Cleared before the request so that a success or a lost connection leaves the
                // address eligible; only a BackendException re-adds it below.
                RemoveAddressWithoutImage(guid);
                return (await _backend.GetUserImage(guid, ConvertIconPointSizeToPixel(iconPointSize)))?.Stream;
            }
            catch (NoConnectionException)
            {
                // A missing connection is not taken to mean the address has no image, so the
                // address is not recorded.
                return null;
            }
            catch (BackendException)
            {
                AddAddressWithoutImage(guid);
                return null;
            }
        }

        private int? ConvertIconPointSizeToPixel(double? iconPointSize)
        {
            // A null size stays null and is passed to the backend as no pixel size.
            return iconPointSize == null
                ? (int?) null
                : _deviceDependentSizeCalculator.ConvertPointsToPixels(iconPointSize.Value);
        }

        private async Task ClearCached(GUID guid, double? iconPointSize)
        {
            RemoveAddressWithoutImage(guid);
            var fileName = ImageFileName(guid, iconPointSize);
            await ClearCachedImageAsync(fileName);
        }

        private bool CanDownloadListImages()
        {
            // Gates every list-size download and refresh; full-size loads do not use it.
            return _deviceInfoProvider.IsNetworkConnectionAtLeast(NetworkConnectionType.Unmetered);
        }

        private bool IsAddressWithoutImage(GUID guid)
        {
            return _addressWithoutImageCacheLock.EvaluateRead(() => _addressWithoutImageSessionAwareCache.Contains(guid));
        }

        private void RemoveAddressWithoutImage(GUID guid)
        {
            _addressWithoutImageCacheLock.ExecuteWrite(() => _addressWithoutImageSessionAwareCache.Remove(guid));
        }

        private void AddAddressWithoutImage(GUID guid)
        {
            _addressWithoutImageCacheLock.ExecuteWrite(() => _addressWithoutImageSessionAwareCache.Add(guid));
        }
    }
}
