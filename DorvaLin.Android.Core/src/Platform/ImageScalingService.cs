/*
 * Produces scaled image bytes and compressed image streams on Android. Images are decoded from
 * bytes with BitmapFactory and resized by one factor computed from the requested bounds and the
 * decoded size, which keeps the aspect ratio. LoadAndScaleBitmap returns the result as PNG bytes,
 * while CompressImage re-encodes it as JPEG at the requested quality. Decoding or scaling errors
 * are logged and rethrown as ImageDecodingException.
 */
using System;
using System.IO;
using Android.Graphics;
using VelreRa.Storage;
using VelreRa.Logging;
using DorvaLin.Core.DSL.ViewModel.Service.ImageScaling;

namespace DorvaLin.Android.Core.Platform
{
    public class ImageScalingService : ImageScalingServiceBase
    {
        protected override async System.Threading.Tasks.Task<byte[]> LoadAndScaleBitmap(ICrossPlatformFile inputFile, int width, int height)
        {
            var bitmapBytes = await LoadImageFromFile(inputFile);
            var bitmap = DecodeScaledBitmapFromImageBytes(bitmapBytes, width, height);
            if (bitmap == null)
            {
                // A null bitmap yields null instead of bytes.
                return null;
            }

            Bitmap bmp = Bitmap.CreateScaledBitmap(bitmap, bitmap.Width, bitmap.Height, false);
            return BitmapToByteArray(bmp);
        }

        private byte[] BitmapToByteArray(Bitmap bitmap)
        {
            using (var memStream = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Png, 9, memStream);
                return memStream.ToArray();
            }
        }

        private Bitmap DecodeScaledBitmapFromImageBytes(byte[] bitmapBytes, int width, int height)
        {
            // With InJustDecodeBounds false the full bitmap is decoded, and OutWidth and OutHeight
            // are still filled in for the ratio calculation.
            var options = new BitmapFactory.Options
            {
                InJustDecodeBounds = false
            };
            try
            {
                var imageFromBytes = BitmapFactory.DecodeByteArray(bitmapBytes, 0, bitmapBytes.Length, options);

                // Both sides use the same factor; e.g. a 4000x3000 image with factor 0.25 becomes
                // 1000x750, and the int casts truncate any fraction.
                float scaleFactor = CalculateRatio(width, height, options.OutWidth, options.OutHeight);
                float finalHeight = options.OutHeight * scaleFactor;
                float finalWidth = options.OutWidth * scaleFactor;

                // Return scaled Bitmap with calculated dimensions
                return Bitmap.CreateScaledBitmap(imageFromBytes, (int)finalWidth, (int)finalHeight, true);
            }
            catch (Exception e)
            {
                Logger.Error("Error resizing image", e);
                // The original exception is kept as the inner exception.
                throw new ImageDecodingException(e.Message, e);
            }
        }

        public override async System.Threading.Tasks.Task<Stream> CompressImage(Stream originalImage, int maxDimension, int desiredQualityInPercent)
        {
            // maxDimension bounds both width and height.
            var bitmap = DecodeScaledBitmapFromImageBytes(StreamAsArray(originalImage), maxDimension, maxDimension);
            var result = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, desiredQualityInPercent, result); // jpeg ist original Erzeugung Bilder, so wenig wie möglich konvertieren
            await result.FlushAsync();
            // Rewound so the caller reads the JPEG from its start; the caller owns the returned
            // stream.
            result.Seek(0, SeekOrigin.Begin);
            return result;
        }

        private static readonly ILogger Logger = LogManager.Get("CrossImageFactory");
    }
}
