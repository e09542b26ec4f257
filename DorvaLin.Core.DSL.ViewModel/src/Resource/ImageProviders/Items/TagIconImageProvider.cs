/*
 * Supplies tag icon images by downloading each icon into an original file in a TagIcons subfolder
 * of the image cache folder, resizing it to a device-dependent pixel size and keeping the built
 * image objects in memory per icon id. GetImage returns a cached or newly built image whose file
 * task first refreshes the original with an etag-conditioned request, then returns or creates the
 * resized PNG. A fresh download deletes that icon's resized PNGs so they are rebuilt from the new
 * data. Most file and network failures are caught and logged or ignored, so the task then yields
 * null.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Storage;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Service.ImageScaling;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Resources;
using DorvaLin.Core.Storage.Files;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Server.Feature;

namespace DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.Items
{
    public class TagIconImageProvider : IIconImageProvider<CrossTagIcon>
    {
        protected static readonly ILogger Logger = LogManager.Get<TagIconImageProvider>();

        private readonly IDeviceDependentSizeCalculator _deviceDependentSizeCalculator;
        private readonly IStorageItemRepository _storageItemRepository;
        private readonly IBackend _backend;
        private readonly IImageManipulationService _imageManipulationService;
        private readonly IServerFeatureSet _serverFeatureSet;

        /// <summary>
        /// Holds images for one pixel size only, the one recorded in _imageCachePixelSize.
        /// </summary>
        private readonly SessionAwareKeyValueCache<string, ICrossImage> _imageCache;
        /// <summary>
        /// Starts at 0, so the first GetImage call clears the empty cache and records the real
        /// size.
        /// </summary>
        private int _imageCachePixelSize;


        public TagIconImageProvider(ISessionAwareCacheManager sessionAwareCacheManager, IDeviceDependentSizeCalculator deviceDependentSizeCalculator, IStorageItemRepository storageItemRepository, IBackend backend, IImageManipulationService imageManipulationService, IServerFeatureSet serverFeatureSet)
        {
            _deviceDependentSizeCalculator = deviceDependentSizeCalculator;
            _storageItemRepository = storageItemRepository;
            _backend = backend;
            _imageManipulationService = imageManipulationService;
            _serverFeatureSet = serverFeatureSet;

            // The case-insensitive comparer matches the lowercased file names, so "Star" and
            // "star" share one cache entry and one set of files.
            _imageCache = new SessionAwareKeyValueCache<string, ICrossImage>(sessionAwareCacheManager, StringComparer.OrdinalIgnoreCase);
        }


        public ICrossImage GetImage(CrossTagIcon icon, IconImageOptions options = IconImageOptions.Default)
        {
            if (icon == null || !_serverFeatureSet.SmartTagIcons.IsAvailable)
                return null;

            var iconId = icon.IconId;

            if (string.IsNullOrEmpty(iconId))
                return null;


            var imageSize = _deviceDependentSizeCalculator.ConvertPointsToPixels(Dimensions.TagIconSize);

            // When the device size changes, for example from 48 to 72 pixels, every cached image
            // was built for the old size and is dropped; the resized files on disk carry the size
            // in their names, so both sizes can coexist there.
            if (_imageCachePixelSize != imageSize)
            {
                _imageCache.Clear();
                _imageCachePixelSize = imageSize;
            }

            if (!_imageCache.TryGetValue(iconId, out var image))
            {
                image = CreateImage(iconId, imageSize);
                _imageCache[iconId] = image;
            }

            return image;
        }

        private ICrossImage CreateImage(string iconId, int size)
        {
            // The file is produced by the delegate, and the placeholder resource is added after
            // the file task.
            return new CrossImageBuilder()
                .AddImageFileTask(() => LoadImageAsync(iconId, size))
                .AddImageResource("tag_placeholder")
                .Build();
        }

        private async Task<ICrossPlatformFile> LoadImageAsync(string iconId, int size)
        {
            // The original is refreshed first so that resized copies deleted by a new download are
            // rebuilt from the new data.
            await UpdateOriginalImageAsync(iconId);

            return await GetResizedImageAsync(iconId, size);
        }

        private async Task UpdateOriginalImageAsync(string iconId)
        {
            var origFile = GetOriginalImageFile(iconId);

            bool fileExists;

            try
            {
                // A failed existence check counts as missing, which sends the request without an
                // etag and forces a full download.
                fileExists = await origFile.ExistsAsync();
            }
            catch
            {
                fileExists = false;
            }

            try
            {
                // An etag is sent only for an existing local copy; NotModifiedException and
                // NoConnectionException are then swallowed without logging, leaving the current
                // files in use.
                var etag = fileExists ? await origFile.GetEtagAsync() : null;

                var stream = await _backend.GetSmartTagIcon(iconId, etag);

                try
                {
                    await origFile.WriteStreamAsync(stream.Stream);
                    // The etag is stored after the content so the next request can be conditional
                    // on it.
                    await origFile.SetEtagAsync(stream.ETag);

                    await DeleteResizedImagesAsync(iconId);
                }
                finally
                {
                    // The response stream is disposed whether or not writing succeeds.
                    stream.Stream.Dispose();
                }
            }
            catch (Exception exc)
            {
                if (!(exc is NoConnectionException || exc is NotModifiedException))
                    Logger.Error("Failed to download tag icon.", exc);
            }
        }

        private async Task DeleteResizedImagesAsync(string iconId)
        {
            // Matches "<id>_*.png" case-insensitively: for id "Star" it takes "star_48.png" and
            // "star_72.png" but keeps "star_orig", which has no .png ending.
            var files = (await GetFolder().GetFilesAsync())
                .Where(imageFile => imageFile.Name.StartsWith(iconId + "_", StringComparison.OrdinalIgnoreCase) && imageFile.Name.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                .ToArray();

            foreach (var file in files)
            {
                try
                {
                    // Each failure is ignored so the remaining files are still attempted.
                    await file.DeleteAsync();
                }
                catch
                {
                }
            }
        }

        private async Task<ICrossPlatformFile> GetResizedImageAsync(string iconId, int size)
        {
            var resizedFile = GetResizedImageFile(iconId, size);

            try
            {
                // An existing file is returned as is, because DeleteResizedImagesAsync removes
                // outdated ones; a failed check falls through to regeneration.
                if (await resizedFile.ExistsAsync())
                    return resizedFile;
            }
            catch
            {
            }

            try
            {
                var origFile = GetOriginalImageFile(iconId);

                // With no original, because no download has succeeded yet, null is returned
                // without logging.
                if (!await origFile.ExistsAsync())
                    return null;

                // The output is square, size pixels on each side.
                await _imageManipulationService.ResizeImageAsync(origFile, resizedFile, size, size);

                return resizedFile;
            }
            catch (Exception exc)
            {
                Logger.Error("Failed to create resized tag icon.", exc);
                return null;
            }
        }

        private ICrossPlatformFile GetOriginalImageFile(string iconId)
        {
            // Lowercasing makes ids that differ only in case share files, matching the cache
            // comparer.
            return GetFile(iconId.ToLowerInvariant() + "_orig");
        }

        private ICrossPlatformFile GetResizedImageFile(string iconId, int size)
        {
            // For example, "Star" at 72 pixels becomes "star_72.png".
            return GetFile($"{iconId.ToLowerInvariant()}_{size}.png");
        }

        private ICrossPlatformFile GetFile(string filename)
        {
            return GetFolder().GetFile(filename);
        }

        private ICrossPlatformFolder GetFolder()
        {
            return _storageItemRepository.ImageCacheFolder.GetSubFolder("TagIcons");
        }
    }
}
