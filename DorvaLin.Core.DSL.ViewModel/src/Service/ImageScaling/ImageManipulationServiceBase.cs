/*
 * Validates image requests and hands them to subclass-implemented overloads. Any failure that is
 * not already an ImageManipulationException is wrapped in one, so callers see a single exception
 * type. Resizing picks PNG or JPEG from the output file name and sets the output's content type
 * before the subclass writes it. CalculateOutputSize is a shared fit-within-bounds helper for
 * subclasses.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.DSL.ViewModel.Service.ImageScaling;

namespace DorvaLin.Core.DSL.ViewModel.Service.ImageScaling
{
    public abstract class ImageManipulationServiceBase : IImageManipulationService
    {
        private const int JPEG_COMPRESSION_QUALITY_PERCENT = 90;

        protected abstract Task ResizeImageAsync(ICrossPlatformFile inputFile, ICrossPlatformFile outputFile, int width, int height, bool usePngAsOutputFormat, int jpegCompressionQualityPercent);

        public async Task ResizeImageAsync(ICrossPlatformFile inputFile, ICrossPlatformFile outputFile, int width, int height)
        {
            if (inputFile == null || outputFile == null || width == 0 || height == 0)
                throw new ImageManipulationException("Invalid input parameters.");

            // The check ignores case, so "a.PNG" gives PNG. Every other name, even one with no
            // extension, gets JPEG.
            var usePngAsOutputFormat = outputFile.Name.EndsWith(".png", StringComparison.OrdinalIgnoreCase);
            outputFile.ContentType = new ContentType(usePngAsOutputFormat ? "image/png" : "image/jpeg");

            try
            {
                // Resizing always passes the fixed quality of 90, even for PNG output.
                await ResizeImageAsync(inputFile, outputFile, width, height, usePngAsOutputFormat, JPEG_COMPRESSION_QUALITY_PERCENT);
            }
            catch (ImageManipulationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ImageManipulationException("Failed resizing the image.", ex);
            }
        }

        protected internal static void CalculateOutputSize(int requestedMaxWidth, int requestedMaxHeight, int inputWidth, int inputHeight, out int outputWidth, out int outputHeight, out bool resizing)
        {
            var hRatio = ((float)requestedMaxWidth)/inputWidth;
            var vRatio = ((float)requestedMaxHeight)/inputHeight;
            // Uses the tighter of the two ratios, capped at 1 so images are never enlarged. For a
            // maximum of 800x600, a 1600x900 input gives ratios 0.5 and 0.67, so the output is
            // 800x450. A 400x300 input stays 400x300 and resizing is false.
            var ratio = Math.Min(1, Math.Min(vRatio, hRatio));
            // The int cast truncates, dropping fractional pixels.
            outputWidth = (int) (inputWidth*ratio);
            outputHeight = (int) (inputHeight*ratio);
            resizing = inputWidth != outputWidth || inputHeight != outputHeight;
        }

        public abstract Task CombineImageFilesAsync(ICrossPlatformFile upper, ICrossPlatformFile lower, ICrossPlatformFile output);

        protected abstract Task<Stream> CompressImageAsync(Stream imageStream, int width, int height, int jpegCompressionQualityPercent);

        public async Task<Stream> CompressImageAsync(Stream imageStream, int maxDimension, int desiredQualityInPercent)
        {
            if (imageStream == null || maxDimension == 0)
                throw new ImageManipulationException("Invalid input parameters.");

            try
            {
                // The single maximum dimension bounds both width and height.
                return await CompressImageAsync(imageStream, maxDimension, maxDimension, desiredQualityInPercent);
            }
            catch (ImageManipulationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ImageManipulationException("Failed resizing the image.", ex);
            }
        }
    }
}
