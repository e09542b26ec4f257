/*
 * Resizes an image file within a maximum width and height, combines an upper and a lower image
 * file into one output, and compresses an image stream to a dimension cap and quality percentage.
 */
using System.IO;
using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Service.ImageScaling
{
    public interface IImageManipulationService
    {
        Task ResizeImageAsync(ICrossPlatformFile inputFile, ICrossPlatformFile outputFile, int maxWidth, int maxHeight);

        Task CombineImageFilesAsync(ICrossPlatformFile upper, ICrossPlatformFile lower, ICrossPlatformFile output);

        Task<Stream> CompressImageAsync(Stream imageStream, int maxDimension, int desiredQualityInPercent);
    }
}
