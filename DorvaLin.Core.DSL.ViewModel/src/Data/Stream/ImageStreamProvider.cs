/*
 * Wraps another file stream provider and, when the quality setting asks for compression, passes
 * its image through the image manipulation service. In that case the MIME type and extension are
 * reported as JPEG. Otherwise the stream, type and extension come straight from the wrapped
 * provider. GetStreamAsync, MimeType and Extension all branch on
 * ImageQualityValue.NeedCompression, so callers set ImageQualityValue before using any of them.
 * They stay consistent with each other only while it is unchanged.
 */
using System.IO;
using System.Threading.Tasks;
using VelreRa.Data;
using DorvaLin.Core.DSL.ViewModel.Service.ImageScaling;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ImageQuality;

namespace DorvaLin.Core.DSL.ViewModel.Data.Stream
{
    using Stream = System.IO.Stream;

    public class ImageStreamProvider : IFileStreamProvider
    {
        private readonly IFileStreamProvider _fileStreamProvider;

        private readonly IImageManipulationService _imageManipulationService;

        public ImageQualityValue ImageQualityValue { get; set; }

        public ImageStreamProvider(IFileStreamProvider fileStreamProvider, IImageManipulationService imageManipulationService)
        {
            _fileStreamProvider = fileStreamProvider;
            _imageManipulationService = imageManipulationService;
        }

        #region --- IStreamProvider ---

        public async Task<Stream> GetStreamAsync()
        {
            var inputStream = await _fileStreamProvider.GetStreamAsync();
            // The wrapped stream is always opened first. With compression it goes to the service
            // along with the maximum dimension and quality percent, and the service's stream is
            // returned in its place.
            if (ImageQualityValue.NeedCompression)
            {
                return await _imageManipulationService.CompressImageAsync(inputStream, ImageQualityValue.MaxImageDimension, ImageQualityValue.QualityPercent);
            }

            return inputStream;
        }

        public string MimeType
        {
            get
            {
                if (ImageQualityValue.NeedCompression)
                {
                    // While compression is on, the type is JPEG whatever type the wrapped provider
                    // reports.
                    return "image/jpeg";
                }
                else
                {
                    return _fileStreamProvider.MimeType;
                }                
            }
        }

        public string Extension
        {
            get
            {
                if (ImageQualityValue.NeedCompression)
                {
                    return "jpg";
                }
                else
                {
                    return _fileStreamProvider.Extension;
                }
            }
        }
        public async Task<long> GetSizeAsync()
        {
            return await _fileStreamProvider.GetSizeAsync();
        }

        #endregion --- IStreamProvider ---

        #region --- IGenericImageDataProvider ---
        /// <summary>
        /// Always true, so every stream from this provider counts as an image.
        /// </summary>
        public bool ContainsImage
        {
            get { return true; }
        }
        #endregion
    }
}
