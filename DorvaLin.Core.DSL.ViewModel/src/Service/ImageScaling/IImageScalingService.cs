/*
 * Resizes an image file into another file at a given width and height, and compresses an image
 * stream to a maximum dimension and quality percentage.
 */
using System.Threading.Tasks;
using VelreRa.Storage;
using System.IO;

namespace DorvaLin.Core.DSL.ViewModel.Service.ImageScaling
{
    public interface IImageScalingService
    {
        Task ResizeImageFile(ICrossPlatformFile inputFile,
                             ICrossPlatformFile outputFile,
                             int width, int height);

        Task<Stream> CompressImage(Stream originalImage, int maxDimension, int desiredQualityInPercent);
    }
}
