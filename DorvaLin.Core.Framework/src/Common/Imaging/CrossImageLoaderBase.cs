/*
 * Loads an image by trying each of its items' sources in order, either a file or a named resource,
 * and uses each item's loader flags to decide whether to stop or go on after a success. The stream
 * and bitmap entry points feed one generic loop that takes caller-supplied loader delegates. The
 * display variant instead passes each loaded result to a callback, can wait on the dispatcher
 * before delayed items, and honours cancellation. Subclasses supply the resource and file
 * decoding, and a helper computes a downscaled size that keeps the aspect ratio.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging.Source;

namespace DorvaLin.Core.Framework.Common.Imaging
{
    public abstract class CrossImageLoaderBase : ICrossImageLoader
    {
        protected static readonly ILogger Logger = LogManager.Get<CrossImageLoaderBase>();

        /// <summary>
        /// Used only by the display path, to wait before items flagged for delayed loading.
        /// </summary>
        private readonly ICrossDispatcher _crossDispatcher;

        protected CrossImageLoaderBase(ICrossDispatcher crossDispatcher)
        {
            _crossDispatcher = crossDispatcher;
        }

        /// <summary>
        /// Decode options stay at their default here because both stream loaders ignore their
        /// second argument.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(ICrossImage image)
        {
            return CustomGetImageAsync(image,
                async (file, _) => await file.ReadStreamAsync(),
                async (resourceName, _) => await LoadStreamFromResourceAsync(resourceName),
                default(CrossBitmapDecodeOptions));
        }

        public Task<ICrossBitmap> GetImageBitmapAsync(ICrossImage image,
            CrossBitmapDecodeOptions decodeOptions = default(CrossBitmapDecodeOptions))
        {
            return CustomGetImageAsync(image, LoadBitmapFromFileAsync, LoadBitmapFromResourceAsync, decodeOptions);
        }

        public async Task<TResult> CustomGetImageAsync<TResult>(ICrossImage image,
            CrossBitmapFileLoader<TResult> fileLoader, CrossBitmapResourceLoader<TResult> resourceLoader,
            CrossBitmapDecodeOptions decodeOptions)
            where TResult : class
        {
            return (await CustomGetImageWithLoadedItemAsync(image, fileLoader, resourceLoader, decodeOptions)).Item1;
        }

        /// <summary>
        /// Returns the result together with the item that produced it. Both are null for a null
        /// image or when no source yields a result. With ContinueWithNextSourceAfterLoading, a
        /// later successful item overwrites an earlier one, so the last success is returned.
        /// </summary>
        protected async Task<(TResult, CrossImageItem)> CustomGetImageWithLoadedItemAsync<TResult>(ICrossImage image,
            CrossBitmapFileLoader<TResult> fileLoader, CrossBitmapResourceLoader<TResult> resourceLoader,
            CrossBitmapDecodeOptions decodeOptions)
            where TResult : class
        {
            if (image == null)
            {
                return (null, null);
            }

            TResult bitmap = null;
            CrossImageItem loadedItem = null;

            foreach (CrossImageItem imageItem in image.Items)
            {
                // This flag ends the loop only once an earlier item has already produced a result;
                // otherwise the flagged item is still tried.
                if ((imageItem.LoaderFlags.HasFlag(CrossImageLoaderFlags.StopBeforeLoadingIfAPreviousSourceIsLoaded)) &&
                    bitmap != null)
                {
                    break;
                }

                // No cancellation is possible on this path. A failing source comes back as null
                // and the loop simply moves on to the next item.
                TResult itemBitmap = await LoadImageSourceAsync(imageItem, fileLoader, resourceLoader, decodeOptions,
                    default(CancellationToken));

                // Check if a valid image was created.
                if (itemBitmap != null)
                {
                    bitmap = itemBitmap;
                    loadedItem = imageItem;

                    if (!imageItem.LoaderFlags.HasFlag(CrossImageLoaderFlags.ContinueWithNextSourceAfterLoading))
                    {
                        break;
                    }
                }
            }
            return (bitmap, loadedItem);
        }

        public async Task CustomDisplayImageAsync<TResult>(ICrossImage image,
            CrossBitmapFileLoader<TResult> fileLoader, CrossBitmapResourceLoader<TResult> resourceLoader,
            Func<TResult, Task> displayCallback, CrossBitmapDecodeOptions decodeOptions = default(CrossBitmapDecodeOptions),
            CancellationToken cancellationToken = default(CancellationToken))
            where TResult : class
        {
            if (image == null)
            {
                // A null image still reaches the callback, with null, so the caller can show its
                // fallback.
                await displayCallback(null);
                return;
            }

            bool bitmapLoaded = false;

            foreach (CrossImageItem imageItem in image.Items)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                if (imageItem.LoaderFlags.HasFlag(CrossImageLoaderFlags.StopBeforeLoadingIfAPreviousSourceIsLoaded) &&
                    bitmapLoaded)
                {
                    break;
                }

                // The wait happens only when the item is flagged, a delay is set, and that delay
                // is strictly positive.
                if (imageItem.LoaderFlags.HasFlag(CrossImageLoaderFlags.LoadDelayed) && image.Delay != null &&
                    image.Delay.Value.Ticks > 0)
                {
                    await _crossDispatcher.DelayAsync(image.Delay.Value, cancellationToken);
                }

                TResult itemBitmap = await LoadImageSourceAsync(imageItem, fileLoader, resourceLoader, decodeOptions,
                    cancellationToken);

                // Check if a valid image was created.
                if (itemBitmap != null)
                {
                    // The token is checked again after loading, so a result that finishes after
                    // cancellation is never passed to the callback.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    // Unlike the get path, each success on an item flagged to continue is passed
                    // to the callback in turn, not just the last one.
                    await displayCallback(itemBitmap);
                    bitmapLoaded = true;

                    if (!imageItem.LoaderFlags.HasFlag(CrossImageLoaderFlags.ContinueWithNextSourceAfterLoading))
                    {
                        break;
                    }
                }
            }

            // Display default image if defined.
            if (!bitmapLoaded)
            {
                // This also runs when cancellation or a stop flag ended the loop before any result
                // was displayed.
                await displayCallback(null);
            }
        }

        protected abstract Task<Stream> LoadStreamFromResourceAsync(string resourceName);

        protected abstract Task<ICrossBitmap> LoadBitmapFromResourceAsync(string resourceName,
            CrossBitmapDecodeOptions decodeOptions);

        protected abstract Task<ICrossBitmap> LoadBitmapFromFileAsync(ICrossPlatformFile file,
            CrossBitmapDecodeOptions decodeOptions);

        /// <summary>
        /// Returns null when the source is explicitly marked invalid, when a file source yields no
        /// file, when the resource name is empty, when the source is neither kind, or when a loader
        /// throws. Only OperationCanceledException escapes, so cancellation reaches the caller
        /// instead of looking like a failed source. A Valid value of null means unknown, and that
        /// source is still tried.
        /// </summary>
        private async Task<TResult> LoadImageSourceAsync<TResult>(CrossImageItem imageItem,
            CrossBitmapFileLoader<TResult> fileLoader, CrossBitmapResourceLoader<TResult> resourceLoader,
            CrossBitmapDecodeOptions decodeOptions, CancellationToken cancellationToken) where TResult : class
        {
            try
            {
                ICrossImageSource source = imageItem.Source;
                if (source.Valid.HasValue && !source.Valid.Value)
                {
                    return null;
                }

                TResult itemBitmap;

                if (source is ICrossImageFileSource fileSource)
                {
                    ICrossPlatformFile file = await fileSource.GetFileAsync();
                    itemBitmap = file != null ? await fileLoader(file, decodeOptions) : null;
                }
                else if (source is ICrossImageResourceSource resourceSource)
                {
                    if (string.IsNullOrEmpty(resourceSource.ResourceName))
                    {
                        return null;
                    }

                    itemBitmap = await resourceLoader(resourceSource.ResourceName, decodeOptions);
                }
                else
                {
                    return null;
                }

                return itemBitmap;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected (bool Scale, int Width, int Height) GetScalingParameters(CrossBitmapDecodeOptions decodeOptions,
            int originalPixelWidth, int originalPixelHeight, double displayDensity)
        {
            // A missing limit becomes Int32.MaxValue, so that side never constrains the result.
            // The limits are multiplied by display density to get pixel bounds.
            double decodeWidth = (decodeOptions.MaxWidth != null) ? decodeOptions.MaxWidth.Value.Value * displayDensity : Int32.MaxValue;
            double decodeHeight = (decodeOptions.MaxHeight != null) ? decodeOptions.MaxHeight.Value.Value * displayDensity : Int32.MaxValue;

            // Zero original dimensions or zero limits mean no scaling, which also avoids dividing
            // by zero. An image already within both bounds is left as it is.
            if ((originalPixelWidth == 0) 
                || (originalPixelHeight == 0) 
                || (decodeWidth == 0) 
                || (decodeHeight == 0) 
                || ((originalPixelWidth <= decodeWidth) && (originalPixelHeight <= decodeHeight)))
            {
                return (false, 0, 0);
            }
            
            // The smaller ratio fits both bounds. Example: MaxWidth 100 at density 2 gives 200,
            // and with no MaxHeight, an 800x600 image gives min(0.25, huge) = 0.25 and a result of
            // (true, 200, 150). The int casts truncate, not round.
            double aspectRatio = Math.Min(decodeWidth / originalPixelWidth, decodeHeight / originalPixelHeight);

            return (true, (int) (originalPixelWidth * aspectRatio),
                (int) (originalPixelHeight * aspectRatio));
        }
    }
}
