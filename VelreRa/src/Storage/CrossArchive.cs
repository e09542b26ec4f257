using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using VelreRa.Extensions;
namespace VelreRa.Storage
{
/// <summary>
/// A cross platform archive helper, which can work with File and Stream providers coming from any supported source
/// </summary>
public static class CrossArchive
{
    private const string ZIP_PATH_SEPARATOR = "/";

    /// <summary>
    /// Extracts the specified zip stream into the specified storage location.<br />
    /// Please note that is method will not close or dispose of the supplied zipStream!
    /// </summary>
    /// <param name="zipStream">The stream of the zip archive</param>
    /// <param name="targetFolder">The location in which to extract the archive entries</param>
    public static async Task ExtractAsync(Stream zipStream, ICrossPlatformFolder targetFolder)
    {
        // Archive and storage I/O then run away from the main thread.
        await AwaitExtensions.SwitchOffMainThreadAsync();

        try
        {
            await targetFolder.EnsureExistsAsync();
            // The archive is not disposed, leaving the caller's stream open as the summary
            // promises.
            var archive = new ZipArchive(zipStream);


            foreach (var archiveEntry in archive.Entries)
            {
                // Both separators are split on so backslash paths are handled the same as
                // forward-slash ones.
                var pathElements = archiveEntry.FullName.Split('/', '\\');
                foreach (var pathElement in pathElements)
                {
                    // Any ".." or rooted element aborts the whole extraction, so no entry can be
                    // written outside the target folder; files written before it remain.
                    if (pathElement == ".." || Path.IsPathRooted(pathElement))
                        throw new IOException("Archive entry '" + archiveEntry.FullName +
                                              "' resolves outside of the target folder");
                }

                var currentFolder = targetFolder;
                for (int pathIndex = 0; pathIndex < pathElements.Length - 1; ++pathIndex)
                {
                    var pathElement = pathElements[pathIndex];
                    // Empty and "." elements come from doubled, leading or trailing separators and
                    // do not add folder levels.
                    if (pathElement.Length == 0 || pathElement == ".")
                        continue;
                    currentFolder = currentFolder.GetSubFolder(pathElement);
                }

                var fileName = pathElements[pathElements.Length - 1];

                // Skip entries marking folders
                if (String.IsNullOrEmpty(archiveEntry.Name) || String.IsNullOrEmpty(fileName))
                    continue;

                // Files are written one entry at a time; a later entry with the same path writes
                // over an earlier one.
                var file = currentFolder.GetFile(fileName);
                using (Stream stream = archiveEntry.Open())
                    await file.WriteStreamAsync(stream);
            }
        }
        catch (Exception ex)
        {
            // Every failure, including the path check above, reaches the caller wrapped in this
            // exception.
            throw new CrossArchiveException("Failed to extract zip stream", ex);
        }
    }

    /// <summary>
    /// Compresses the specified folder into a target file archive
    /// </summary>
    /// <param name="sourceFolder">The folder location that is will be compressed into the target file</param>
    /// <param name="targetArchiveFile">The targetArchiveFile where the archive will be located</param>
    public static async Task CompressAsync(ICrossPlatformFolder sourceFolder, ICrossPlatformFile targetArchiveFile)
    {
        await AwaitExtensions.SwitchOffMainThreadAsync();

        try
        {
            using (var archiveStream = await targetArchiveFile.GetWritableStreamAsync())
            using (var zipArchive = new ZipArchive(archiveStream, ZipArchiveMode.Create, true))
            {
                // An empty prefix puts the folder's own files at the archive root.
                await CompressToZipArchiveAsync(sourceFolder, zipArchive, "");
            }
        }
        catch (Exception ex)
        {
            throw new CrossArchiveException("Failed to compress folder to zip", ex);
        }
    }

    private static async Task CompressToZipArchiveAsync(ICrossPlatformFolder sourceFolder, ZipArchive zipArchive,
        string currentFolder)
    {
        var folders = await sourceFolder.GetFoldersAsync();
        var files = await sourceFolder.GetFilesAsync();

        // Recurse into folders
        foreach (var folder in folders)
        {
            // Zip entry names always use "/", whatever the platform's separator is.
            string path = !string.IsNullOrEmpty(currentFolder) ? currentFolder + "/" + folder.Name : folder.Name;
            await CompressToZipArchiveAsync(folder, zipArchive, path);
        }

        // Add Files
        foreach (var file in files)
        {
            await AddFileToZipAsync(zipArchive, file, currentFolder);
        }
    }

    private static async Task AddFileToZipAsync(ZipArchive zipArchive, ICrossPlatformFile file, string path)
    {
        // Example: path "a/b" and file "c.txt" give the entry "a/b/c.txt".
        var pathPrefix = !string.IsNullOrEmpty(path) ? path + ZIP_PATH_SEPARATOR : String.Empty;
        var archiveEntry = zipArchive.CreateEntry(pathPrefix + file.Name, CompressionLevel.Optimal);
        using (var entryStream = archiveEntry.Open())
        using (var inputStream = await file.ReadStreamAsync())
            await inputStream.CopyToAsync(entryStream);
    }
}

public class CrossArchiveException : Exception
{
    public CrossArchiveException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
}
