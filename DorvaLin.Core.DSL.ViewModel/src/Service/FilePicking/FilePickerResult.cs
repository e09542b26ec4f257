/*
 * Holds a pick's outcome as a file sequence plus the source mode; the single-file constructor
 * chains to the sequence one with a one-element array, so both shapes end up stored as Files.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Service.FilePicking
{
    /// <summary>
    /// The files the user picked and the source they were picked from.
    /// </summary>
    public sealed class FilePickerResult
    {
        /// <summary>
        /// Yields null when Files is empty, otherwise the first file.
        /// </summary>
        public ICrossPlatformFile SingleFile => Files.FirstOrDefault();

        public IEnumerable<ICrossPlatformFile> Files { get; }

        public FilePickMode FilePickMode { get; }

        public FilePickerResult(ICrossPlatformFile singleFile, FilePickMode filePickMode)
            : this(new[] { singleFile }, filePickMode)
        {
        }

        public FilePickerResult(IEnumerable<ICrossPlatformFile> files, FilePickMode filePickMode)
        {
            Files = files;
            FilePickMode = filePickMode;
        }
    }
}
