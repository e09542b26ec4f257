/*
 * Adapts the shared image loader to one platform's view and bitmap types, narrowing each
 * ICrossBitmap result to TPlatformBitmap with an "as" cast, so a bitmap of another type arrives as
 * null. The async methods await base-class loading with the file and resource loader delegates.
 * The callback path starts loading without awaiting it and hands each result to the main-thread
 * dispatcher, which runs the caller's callback and logs its exceptions. SetImageToView builds on
 * that path, calling the abstract SetView from inside the dispatched callback, or directly with
 * null to clear a view when no image is given.
 */
#region Using Directives

using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Framework.Common.Threading;

#endregion


namespace DorvaLin.Core.Framework.Common.Imaging
{
    /// <summary>
    /// Platform-specific image loader base class.
    /// Implements synchronization to prevent data loss when the images are disposed while being loaded.
    /// </summary>
    public abstract class CrossImageLoaderBase<TPlatformView, TPlatformBitmap> : CrossImageLoaderBase, ICrossImageLoader<TPlatformView, TPlatformBitmap>
        where TPlatformView : class
        where TPlatformBitmap : class, ICrossBitmap
    {

        /// <summary>
        /// Every bitmap callback, and so every SetView call for a loaded image, goes through this
        /// dispatcher's Invoke.
        /// </summary>
        private readonly IMainThreadDispatcher _mainThreadDispatcher;


        protected CrossImageLoaderBase(ICrossDispatcher crossDispatcher, IMainThreadDispatcher mainThreadDispatcher) : base(crossDispatcher)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
        }

        public async Task<TPlatformBitmap> GetPlatformBitmapAsync(ICrossImage image, CrossBitmapDecodeOptions decodeOptions = default)
        {
            return await GetImageBitmapAsync(image, decodeOptions) as TPlatformBitmap;
        }

        public async Task<(TPlatformBitmap platformBitmap, CrossImageItem loadedItem)> GetPlatformBitmapWithLoadedItemAsync(ICrossImage image, CrossBitmapDecodeOptions decodeOptions = default)
        {
            // Uses the same two loader delegates as the callback path; the item is returned
            // unchanged while the bitmap is cast, so a mismatched type gives (null, item).
            var (crossBitmap, imageItem) = await CustomGetImageWithLoadedItemAsync<ICrossBitmap>(image, LoadBitmapFromFileAsync, LoadBitmapFromResourceAsync, decodeOptions);
            return (crossBitmap as TPlatformBitmap, imageItem);
        }

        public void GetPlatformBitmapUsingCallback(ICrossImage image, Action<TPlatformBitmap> bitmapCallback, CrossBitmapDecodeOptions decodeOptions = default, CancellationToken cancellationToken = default)
        {
           // The load is not awaited, so this method returns while loading may still be running.
           CustomDisplayImageAsync<ICrossBitmap>(image, LoadBitmapFromFileAsync, LoadBitmapFromResourceAsync, bitmap =>
           {
               // Invoke the platform view rendering callback
               _mainThreadDispatcher.Invoke(() =>
               {
                   var platformBitmap = bitmap as TPlatformBitmap;
                   try
                   {
                       bitmapCallback(platformBitmap);
                   }
                   catch (Exception e)
                   {
                       // Catching here keeps a faulty callback from throwing out of the dispatched
                       // delegate; the failure is only logged.
                       Logger.Warn("Failed invoking platform bitmap callback.", e);
                   }
               });
               return Task.CompletedTask;
           }, decodeOptions, cancellationToken).Forget();
        }
        public void SetImageToView(ICrossImage image, TPlatformView view, CrossBitmapDecodeOptions decodeOptions = default, CancellationToken cancellationToken = default)
        {
           
            
            // We are not interested if null view received. Return here.
            if (view == null)
            {
                return;
            }
            
            // A null image is not an error: the view is cleared synchronously with a null bitmap
            // and no load is started.
            if (image == null)
            {
                // If the source is null, reset the current image view
                SetView(view, null);
                return;
            }

            // Start displaying the bitmap and set a bitmap callback to the image view
            GetPlatformBitmapUsingCallback(image, platformBitmap =>
            {
                // Runs inside the dispatched delegate, so an exception from SetView is logged as a
                // callback failure; platformBitmap is null if the loaded bitmap is not a
                // TPlatformBitmap.
                SetView(view, platformBitmap);
            }, decodeOptions, cancellationToken);

        }

        #region Abstracts

        /// <summary>
        /// Implementations must accept a null bitmap, which means the view should be cleared.
        /// </summary>
        protected abstract void SetView(TPlatformView view, TPlatformBitmap bitmap);

        #endregion
    }
}
