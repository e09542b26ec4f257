using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Files.Document.Strategy
{
    /// <summary>
    /// Base implementation of an <see cref="IDocumentStorageStrategy"/>
    /// </summary>
    public abstract class DocumentStorageStrategyBase : IDocumentStorageStrategy
    {
        protected readonly IStorageProvider StorageProvider;

        protected DocumentStorageStrategyBase(IStorageProvider storageProvider)
        {
            StorageProvider = storageProvider;
        }

        /// <summary>
        /// Gets a <see cref="ICrossPlatformFile"/> (which may not necessarily exist) for the given <paramref name="dataObject"/>.
        /// </summary>
        public ICrossPlatformFile GetFile(IDataObject dataObject)
        {
            var folder = GetFolder(dataObject);

            // The room left for the name depends on this folder's path length, so the limit is
            // worked out per folder.
            var maxFileNameLength = CalculateMaxFilenameLength(folder);

            var filename = AssembleFilename(dataObject, maxFileNameLength);

            return folder.GetFile(filename);
        }

        /// <summary>
        /// Returns null when the provider suggests no limit, and names are then never shortened.
        /// Example: a limit of 260 and a 40-character folder path plus one separator leaves 219 for
        /// name and extension.
        /// </summary>
        private int? CalculateMaxFilenameLength(ICrossPlatformFolder folder)
        {
            var maxFilenameLength = StorageProvider.SuggestedMaxPathLengthForExternalApps;

            if (maxFilenameLength != null)
            {
                // calculate maximum filename length by subtracting folder path length from this...
                var folderPath = folder.Path;
                // A separator is added only when the path lacks one, so it is counted exactly
                // once.
                if (!folderPath.EndsWith(StorageProvider.DirectorySeparator.ToString(),StringComparison.Ordinal))
                {
                    folderPath = string.Format("{0}{1}", folderPath, StorageProvider.DirectorySeparator);
                }
                maxFilenameLength -= folderPath.Length; // this is then the maximum length of the actual filename (including extension);
            }

            return maxFilenameLength;
        }

        private string AssembleFilename(IDataObject dataObject, int? maxFileNameLength)
        {
            var filename = GetFilename(dataObject);
            var extension = GetExtension(dataObject);

            // filename+extension has a max length. Everything beyond that length is cut off!
            if (maxFileNameLength != null && filename.Length + extension.Length > maxFileNameLength.Value)
            {
                // Only the base name is cut, so the extension always stays whole. Example: a limit
                // of 10, ".pdf" (4) and "QuarterlyReport" (15) gives "Quarte.pdf".
                filename = filename.Substring(0, maxFileNameLength.Value - extension.Length);
            }
            return filename + extension;
        }

        /// <summary>
        /// Gets the filename for the given <paramref name="dataObject"/> without extension and filters invalid characters for the local file system.
        /// </summary>
        private string GetFilename(IDataObject dataObject)
        {
            var keyword = dataObject.GetField<string>(FieldNames.Keyword);
            var archiveFile = dataObject.GetField<string>(FieldNames.Document.ArchiveFile);

            // The keyword is used after stripping it. If nothing remains (null, empty or no ASCII
            // letters or digits), the archive file's base name is used instead, then "file".
            var replacedFilename = ReplaceInvalidDocumentFileSystemChars(keyword);
            if (!string.IsNullOrEmpty(replacedFilename))
            {
                return replacedFilename;
            }

            if (string.IsNullOrEmpty(archiveFile))
            {
                return "file";
            }

            return System.IO.Path.GetFileNameWithoutExtension(archiveFile);
        }

        /// <summary>
        /// Gets the file extension for the given <paramref name="dataObject"/> (see <see cref="FieldNames.Document.FileType"/>).
        /// </summary>
        private string GetExtension(IDataObject dataObject)
        {
            var extension = dataObject.GetField<string>(FieldNames.Document.FileType);
            if (!string.IsNullOrWhiteSpace(extension))
            {
                // The dot is added here. A missing or whitespace-only file type gives a name with
                // no extension.
                return $".{extension}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Removes all characters other than ASCII letters and digits so the filename is guaranteed to be valid in the file system.
        /// </summary>
        /// <param name="filename">The filename to check for file system validity.</param>
        private static string ReplaceInvalidDocumentFileSystemChars(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return filename;
            }

            // Example: "Q3 Report-A" becomes "Q3ReportA".
            return Regex.Replace(filename, @"[^a-zA-Z0-9]", string.Empty);
        }

        protected abstract ICrossPlatformFolder GetFolder(IDataObject dataObject);

        public abstract Task DeleteAsync(IDataObject dataObject);
    }
}
