using System;

namespace DorvaLin.Core.DSL.ViewModel.Service.MediaPicking
{
    /// <summary>
    /// Exception that is use to indicate that a media file is not present.
    /// </summary>
    public class MediaFileNotFoundException : Exception
    {
        /// <summary>
        /// Gets the path to the missing file.
        /// </summary>
        /// <returns>The path to the missing file.</returns>
        public string Path { get; private set; }

        /// <summary>
        /// Creates a new instance of the MediaFileNotFoundException class.
        /// </summary>
        /// <param name="path">The missing file path.</param>
        public MediaFileNotFoundException(string path)
            : base($"Unable to locate media file at {path}")
        {
            // Kept separately from the message so callers can read the missing path without
            // parsing text.
            Path = path;
        }

        /// <summary>
        /// Creates a new instance of the MediaFileNotFoundException class.
        /// </summary>
        /// <param name="path">The missing file path.</param>
        /// <param name="innerException">The underlying exception.</param>
        public MediaFileNotFoundException(string path, Exception innerException)
           : base($"Unable to locate media file at {path}", innerException)
        {
            // The inner exception keeps the original cause, such as an IO error, while the path
            // stays available.
            Path = path;
        }
    }
}
