/*
 * Image loader that returns results in the platform's own bitmap and view types, on top of the
 * untyped loader. A bitmap can be awaited, awaited together with the CrossImageItem it came from,
 * delivered to a callback, or set straight into a view. The callback and view forms take a
 * cancellation token. TPlatformView is contravariant, so a loader for a base view type also serves
 * derived views.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Imaging
{
    public interface ICrossImageLoader<in TPlatformView, TPlatformBitmap> : ICrossImageLoader
        where TPlatformView : class
        where TPlatformBitmap : class, ICrossBitmap
    {
        Task<TPlatformBitmap> GetPlatformBitmapAsync(ICrossImage image, CrossBitmapDecodeOptions decodeOptions = default);

        /// <summary>
        /// Returns a tuple, so the caller learns which of the image's items produced the bitmap.
        /// </summary>
        Task<(TPlatformBitmap platformBitmap, CrossImageItem loadedItem)> GetPlatformBitmapWithLoadedItemAsync(ICrossImage image, CrossBitmapDecodeOptions decodeOptions = default);

        void GetPlatformBitmapUsingCallback(ICrossImage image, Action<TPlatformBitmap> bitmapCallback, CrossBitmapDecodeOptions decodeOptions = default, CancellationToken cancellationToken = default);

        void SetImageToView(ICrossImage image, TPlatformView view, CrossBitmapDecodeOptions decodeOptions = default, CancellationToken cancellationToken = default);
    }
}
