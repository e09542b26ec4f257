/*
 * Wraps a cross-platform file as a stream provider, forwarding extension, MIME type, content
 * stream and size to that file.
 */
using VelreRa.Storage;
using System.Threading.Tasks;
using System;

namespace DorvaLin.Core.DSL.ViewModel.Data.Stream
{
    public sealed class GenericFileStreamProvider : IFileStreamProvider
    {
        private readonly ICrossPlatformFile _file;

        public string Extension { get { return _file.GetExtensionWithoutDot(); } }
        public string MimeType { get { return _file.ContentType; } }

        public GenericFileStreamProvider(ICrossPlatformFile file)
        {
            _file = file;
        }

        public async Task<System.IO.Stream> GetStreamAsync()
        {
            return await _file.ReadStreamAsync();
        }

        public async Task<Int64> GetSizeAsync()
        {
            return await _file.GetSizeAsync();
        }

        public bool ContainsImage
        {
            get
            {
                // The prefix check ignores case, so "IMAGE/PNG" counts as an image, while a null
                // or empty MIME type does not.
                return !string.IsNullOrEmpty(this.MimeType) && this.MimeType.StartsWith("image/", StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
