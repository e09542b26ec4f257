/*
 * Resizes, compresses and stacks images with Android's Bitmap APIs for
 * ImageManipulationServiceBase. Resizing and compression both read the whole input into a byte
 * array, decode it, scale it to the size CalculateOutputSize picks, and then encode it. Resizing
 * writes PNG or JPEG bytes to the output file, while compression returns a JPEG stream at the
 * requested quality. CombineImageFilesAsync draws one image above the other into a new bitmap and
 * saves it as JPEG.
 */
using System;
using System.IO;
using Android.Graphics;
using VelreRa.Logging;
using VelreRa.Storage;
using DorvaLin.Core.DSL.ViewModel.Service.ImageScaling;

namespace DorvaLin.Android.Core.Platform
{
    public class ImageManipulationService : ImageManipulationServiceBase
    {
        static readonly ILogger Logger = LogManager.Get("CrossImageFactory");
        
        protected override async System.Threading.Tasks.Task ResizeImageAsync(ICrossPlatformFile inputFile, ICrossPlatformFile outputFile, int width, int height, bool usePngAsOutputFormat, int jpegCompressionQualityPercent)
        {
            var resizedImage = await LoadAndScaleBitmap(inputFile, width, height, usePngAsOutputFormat);

            using (var imageStream = new MemoryStream(resizedImage))
            {
                await outputFile.WriteStreamAsync(imageStream);
            }
        }

        private async System.Threading.Tasks.Task<byte[]> LoadAndScaleBitmap(ICrossPlatformFile inputFile, int width, int height, bool usePngAsOutputFormat)
        {
            byte[] data;
            using (var inputStream = await inputFile.ReadStreamAsync())
            {
                data = StreamAsArray(inputStream);
            }

            // Calculate aspect ratio and new image height
            var resizedBitmap = DecodeScaledBitmapFromImageBytes(data, width, height);

            if (resizedBitmap == null)
            {
                return null;
            }

            // Scales to the bitmap's own width and height, so the dimensions from
            // DecodeScaledBitmapFromImageBytes stay unchanged.
            resizedBitmap = Bitmap.CreateScaledBitmap(resizedBitmap, resizedBitmap.Width, resizedBitmap.Height, false);
            
            var resizedImage = BitmapToByteArray(resizedBitmap, usePngAsOutputFormat);

            return resizedImage;
        }

        byte[] BitmapToByteArray(Bitmap bitmap, bool usePngAsOutputFormat)
        {
            var outputStream = new MemoryStream();

            if (usePngAsOutputFormat)
            {
                // PNG is lossless and Bitmap.Compress ignores the quality value for it, so the 0
                // has no effect; JPEG output always uses quality 90 on this path.
                bitmap.Compress(Bitmap.CompressFormat.Png, 0, outputStream);
            }
            else
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, outputStream);
            }

            using (var memoryStream = new MemoryStream(outputStream.ToArray()))
            {
                return memoryStream.ToArray();
            }
        }

        Bitmap DecodeScaledBitmapFromImageBytes(byte[] bitmapBytes, int width, int height)
        {
            var options = new BitmapFactory.Options
            {
                InJustDecodeBounds = false,
            };

            try
            {
                // Because InJustDecodeBounds is false, the full image is decoded; the call also
                // fills options.OutWidth and OutHeight with the source size that
                // CalculateOutputSize reads.
                var bitmap = BitmapFactory.DecodeByteArray(bitmapBytes, 0, bitmapBytes.Length, options);

                // Calculate aspect ratio and new height
                // Example: a 4000x3000 source with a ratio of 0.25 becomes 1000x750; casts
                // truncate fractional pixels.
                CalculateOutputSize(width, height, options.OutWidth, options.OutHeight, out var newWidth, out var newHeight, out _);

                // Filtering is enabled for smoother results when scaling.
                return Bitmap.CreateScaledBitmap(bitmap, (int) newWidth, (int) newHeight, true);
            }
            catch (Exception e)
            {
                Logger.Error("Error resizing image", e);
                throw new ImageDecodingException(e.Message, e);
            }
        }

        public override async System.Threading.Tasks.Task CombineImageFilesAsync(ICrossPlatformFile upper, ICrossPlatformFile lower, ICrossPlatformFile output)
        {
            if (upper == null || lower == null || output == null)
            {
                throw new ImageManipulationException("Input and output image files must not be null");
            }

            var upperBitmap = await LoadBitmapFromFileAsync(upper);
            var lowerBitmap = await LoadBitmapFromFileAsync(lower);

            // Example: an 800x600 upper image over a 600x400 lower one gives an 800x1000 canvas.
            // The lower image starts at y = 600, and the 200-pixel strip to its right is left
            // unpainted.
            int width = Math.Max(upperBitmap.Width, lowerBitmap.Width);
            int height = upperBitmap.Height + lowerBitmap.Height;

            var combinedBitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            var canvas = new Canvas(combinedBitmap);

            canvas.DrawBitmap(upperBitmap, 0, 0, null);
            canvas.DrawBitmap(lowerBitmap, 0, upperBitmap.Height, null);

            // The writable stream is disposed when the method returns, after CompressAsync has
            // written the JPEG at quality 80.
            using var outputStream = await output.GetWritableStreamAsync();
            await combinedBitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, 80, outputStream);
        }

        private async System.Threading.Tasks.Task<Bitmap> LoadBitmapFromFileAsync(ICrossPlatformFile imageFile)
        {
            using var stream = await imageFile.ReadStreamAsync();
            return await BitmapFactory.DecodeStreamAsync(stream);
        }

        private static byte[] StreamAsArray(Stream inputStream)
        {
            var output = new MemoryStream();
            // Copies from the stream's current position to its end.
            inputStream.CopyTo(output);
            return output.ToArray();
        }

        protected override async System.Threading.Tasks.Task<Stream> CompressImageAsync(Stream originalImage, int width, int height, int desiredQualityInPercent)
        {
            var originalImageData = StreamAsArray(originalImage);
            
            var resultStream = new MemoryStream();
            
            // The base passes the same value for both, so the longer side fits maxDimension.
            var image = DecodeScaledBitmapFromImageBytes(originalImageData, width, height);
            
            image.Compress(Bitmap.CompressFormat.Jpeg, desiredQualityInPercent, resultStream);
            
            await resultStream.FlushAsync();
            
            // Rewinding lets the caller read the JPEG from its start; the caller owns the returned
            // stream.
            resultStream.Seek(0, SeekOrigin.Begin);
            
            return resultStream;
        }
    }
}
