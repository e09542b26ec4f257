using System.IO;
using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Service.ImageScaling
{
    /// <summary>
    /// Platform subclasses do the decoding and encoding. This base class checks the arguments and
    /// handles the file and stream I/O.
    /// </summary>
    public abstract class ImageScalingServiceBase : IImageScalingService
    {
        /// <summary>
        /// Loads a bitmap from a file
        /// </summary>
        /// <param name="inputFile">File where the image is stored</param>
        /// <param name="width">Width of the bitmap in pixel</param>
        /// <param name="height">Height of the bitmap in pixel</param>
        /// <returns>Scaled bitmap as byte array</returns>
        protected abstract Task<byte[]> LoadAndScaleBitmap(ICrossPlatformFile inputFile, int width, int height);


        /// <summary>
        /// Resizes a bitmap
        /// </summary>
        /// <param name="originalImage">Stream that contains the image</param>
        /// <param name="maxDimension">Maximum size of the width and height (the image will be scaled proportionally)</param>
        /// <param name="desiredQualityInPercent">Desired quality of the jpeg (between 0 and 100)</param>
        /// <returns>Stream of the scaled image</returns>
        public abstract Task<Stream> CompressImage(Stream originalImage, int maxDimension, int desiredQualityInPercent);

        /// <summary>
        /// Resizes a bitmap
        /// </summary>
        /// <param name="inputFile">File that contains the image</param>
        /// <param name="outputFile">File for the scaled image</param>
        /// <param name="width">maximal width</param>
        /// <param name="height">maximal height</param>
        public async Task ResizeImageFile(ICrossPlatformFile inputFile, ICrossPlatformFile outputFile, int width, int height)
        {
            if (inputFile == null || outputFile == null)
            {
                return;
            }

            // A zero target size would give a zero scale ratio, so the call does nothing.
            if (width == 0 || height == 0) return;

            var resizedBitmap = await LoadAndScaleBitmap(inputFile, width, height);

            using (var imageStream = new System.IO.MemoryStream(resizedBitmap))
            {
                await outputFile.WriteStreamAsync(imageStream);
            }
        }

        protected async Task<byte[]> LoadImageFromFile(ICrossPlatformFile inputFile)
        {
            using (var readStreamAsync = await inputFile.ReadStreamAsync())
            {
                return StreamAsArray(readStreamAsync);
            }
        }

        protected static byte[] StreamAsArray(Stream inputStream)
        {
            // The whole stream is copied into memory. The input stream is not disposed here.
            var output = new MemoryStream();
            inputStream.CopyTo(output);
            return output.ToArray();
        }

        /// <summary>
        /// Takes the smaller of the two ratios and caps it at 1, so images are only ever scaled
        /// down. Example: a 400x200 target for an 800x800 bitmap gives min(1, 0.25, 0.5) = 0.25.
        /// </summary>
        protected internal static float CalculateRatio(int width, int height, int bitmapWidth, int bitmapHeight)
        {
            // Calculate ratio: https://stackoverflow.com/questions/2688466/why-mathmin-and-mathmax-return-double
            float ratioHeight = (float)height / bitmapHeight;
            float ratioWidth = (float)width / bitmapWidth;
            float ratio = System.Math.Min(1f, System.Math.Min(ratioHeight, ratioWidth));
            return ratio;
        }
    }
}
