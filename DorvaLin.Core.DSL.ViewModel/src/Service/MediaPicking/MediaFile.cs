using System;
using System.IO;
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Service.MediaPicking
{
    /// <summary>
    /// Encapsulates a media file reference (photo or video).
    /// </summary>
    public sealed class MediaFile : IMediaFile
    {
        /// <summary>
        /// Set to null by Dispose, after which GetStreamAsync yields a completed task with a null
        /// stream instead of throwing.
        /// </summary>
        private Func<Task<Stream>> _streamFunc;

        /// <summary>
        /// Gets the path to the underlying file.
        /// Note that the path may not necessarily point to a physical file on disk.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Gets the type of the media.
        /// One of: "image/jpeg", "image/png" or "video/mp4".
        /// </summary>
        public string MimeType { get; }

        /// <summary>
        /// Creates a new instance of the MediaFile class.
        /// </summary>
        /// <param name="path">The underlying file path.</param>
        /// <param name="streamFunc">A funtion to retrieve access to the file stream.</param>
        public MediaFile(string path, Func<Stream> streamFunc)
        {
            Path = path;

#pragma warning disable 1998
            // The synchronous delegate runs only when GetStreamAsync is called, not here, so the
            // file is not opened at construction.
            _streamFunc = () => Task.FromResult(streamFunc());
#pragma warning restore 1998

            // The leading dot is stripped before lookup, so "photo.JPG" looks up "JPG"; a bare "."
            // or no extension leaves MimeType null.
            var extension = System.IO.Path.GetExtension(path);
            string mimeType;
            if (!string.IsNullOrEmpty(extension) && extension.Length > 1
                && VelreRa.Storage.MimeTypes.TryGetMimeTypeForExtension(
                    extension.Substring(1), out mimeType))
            {
                MimeType = mimeType; 
            }
            else
            {
                MimeType = null;
            }
        }

        /// <summary>
        /// Creates a new instance of the MediaFile class.
        /// </summary>
        /// <param name="path">The underlying file path.</param>
        /// <param name="mimeType">The MIME type of the media.</param>
        /// <param name="streamFunc">A funtion to retrieve access to the file stream.</param>
        public MediaFile(string path, string mimeType, Func<Stream> streamFunc)
            : this(path, mimeType, () => Task.FromResult(streamFunc()))
        {
        }

        /// <summary>
        /// Creates a new instance of the MediaFile class.
        /// </summary>
        /// <param name="path">The underlying file path.</param>
        /// <param name="mimeType">The MIME type of the media.</param>
        /// <param name="streamFunc">An async funtion to retrieve access to the file stream.</param>
        public MediaFile(string path, string mimeType, Func<Task<Stream>> streamFunc)
        {
            Path = path;
            MimeType = mimeType;
            _streamFunc = streamFunc;
        }

        /// <summary>
        /// Gets a System.IO.Stream for the file.
        /// </summary>
        /// <returns>The Stream representing the file.</returns>
        public Task<Stream> GetStreamAsync()
        {
            // Any stream returned belongs to the caller to dispose; Dispose here only drops the
            // delegate and closes nothing.
            return _streamFunc?.Invoke() ?? Task.FromResult<Stream>(null);
        }

        #region IDisposable implementation

        /// <summary>
        /// Calling Dispose more than once is harmless because it only clears a field.
        /// </summary>
        public void Dispose()
        {
            _streamFunc = null;
        }

        #endregion
    }
}
