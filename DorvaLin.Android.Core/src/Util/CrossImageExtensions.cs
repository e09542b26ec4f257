/*
 * Loads cross-platform images as Android drawables, or straight into an ImageView, through the
 * shared CrossImageLoader instance viewed as a loader for Android views and its CrossBitmap type.
 * Each call casts the instance, so an instance without that interface throws InvalidCastException.
 */
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Android.Core.Platform;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Android.Core.Util
{
    public static class CrossImageExtensions
    {
        public static async Task<Drawable> GetDrawableAsync(this ICrossImage image,
            CrossBitmapDecodeOptions decodeOptions = default)
        {
            var bitmap = await ((ICrossImageLoader<View, CrossImageLoader.CrossBitmap>)CrossImageLoader.Instance)
                .GetPlatformBitmapAsync(image, decodeOptions);
            // A null bitmap from the loader yields a null drawable instead of an exception.
            return bitmap?.Drawable;
        }

        public static async Task<(Drawable drawable, CrossImageItem imageItem)> GetDrawableWithLoadedItemAsync(
            this ICrossImage image,
            CrossBitmapDecodeOptions decodeOptions = default)
        {
            var (bitmap, item) = await ((ICrossImageLoader<View, CrossImageLoader.CrossBitmap>)CrossImageLoader.Instance)
                .GetPlatformBitmapWithLoadedItemAsync(image, decodeOptions);
            // The loaded item is returned even when the drawable is null.
            return (bitmap?.Drawable, item);
        }

        /// <summary>
        /// Hands the work to the loader and returns at once. The decode options and cancellation
        /// token pass through unchanged.
        /// </summary>
        public static void SetToImageView(this ICrossImage image, ImageView imageView,
            CrossBitmapDecodeOptions decodeOptions = default, CancellationToken cancellationToken = default)
        {
            ((ICrossImageLoader<View, CrossImageLoader.CrossBitmap>)CrossImageLoader.Instance)
                .SetImageToView(image, imageView, decodeOptions, cancellationToken);
        }
    }
}
