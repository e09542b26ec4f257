/*
 * Wraps one file inside a StorageFolder, running each file-system call on a background thread via
 * SwitchOffMainThreadAsync before touching the disk. The full path is rebuilt from the folder path
 * and Name on every access, so RenameAsync only has to update Name for later calls to hit the
 * renamed file. Writes go through GetWritableStreamAsync, which creates the folder first, while
 * copy and move are built on the destination's WriteStreamAsync. Read and write handles share
 * read, write and delete access, so several handles can be open on the same file at once.
 */
using System;
using VelreRa.Extensions;
using System.IO;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Threading;
using static VelreRa.Extensions.AwaitExtensions;

namespace VelreRa.Storage
{
    internal class StorageFile : ICrossPlatformFile
    {
        /// <summary>
        /// Buffer size for cancelable copies only: 64 * 1024 = 65536 bytes.
        /// </summary>
        const int WRITE_BUFFER_SIZE = 64 * 1024;
        const char INVALID_CHAR_REPLACEMENT = '_'; // See https://msdn.microsoft.com/en-us/library/windows/desktop/aa365247(v=vs.85).aspx

        private readonly StorageFolder _folder;
        public ICrossPlatformFolder Folder => _folder;
        public string Name { get; private set; }
        public string Path => System.IO.Path.Combine(Folder.Path, Name);
        public string RelativePath => System.IO.Path.Combine(_folder.RelativePath, Name);
        public ContentType ContentType { get; set; } = default(ContentType);

        internal StorageFile(StorageFolder folder, string name, ContentType contentType = default(ContentType))
        {
            _folder = folder;
            Name = SanitizeFilename(name);
            ContentType = contentType;
        }

        /// <summary>
        /// Passes the platform's invalid file-name characters and '_' to ReplaceChars; both the
        /// constructor and RenameAsync run names through this.
        /// </summary>
        static string SanitizeFilename(string filename) => filename.ReplaceChars(System.IO.Path.GetInvalidFileNameChars(), INVALID_CHAR_REPLACEMENT);

        public async Task RenameAsync(string newName)
        {
            await SwitchOffMainThreadAsync();
            var oldPath = Path;
            newName = SanitizeFilename(newName);
            string newPath = System.IO.Path.Combine(Folder.Path, newName);
            // Renaming onto an existing name overwrites that file; a case-only rename on a
            // case-insensitive file system moves the file onto itself.
            if (!string.Equals(oldPath, newPath, StringComparison.Ordinal))
                File.Move(oldPath, newPath, true);
            // Set only after Move returns, so if Move throws, Name and Path still point at the old
            // file.
            Name = newName;
        }

        public async Task CopyToAsync(ICrossPlatformFile destinationFile)
        {
            await SwitchOffMainThreadAsync();

            using (var fileStream = File.Open(Path, FileMode.Open, FileAccess.Read, FileShare.Delete | FileShare.Read | FileShare.Write))
            {
                // The source handle stays open until the destination has consumed the whole
                // stream.
                await destinationFile.WriteStreamAsync(fileStream);
            }
        }

        public async Task MoveToAsync(ICrossPlatformFile destinationFile)
        {
            await SwitchOffMainThreadAsync();
            // DeleteAsync is reached only if the copy completes without throwing, so a failed copy
            // leaves the source in place.
            await CopyToAsync(destinationFile);
            await DeleteAsync();
        }

        public async Task<bool> ExistsAsync()
        {
            await SwitchOffMainThreadAsync();
            return File.Exists(Path);
        }

        public async Task DeleteAsync()
        {
            await SwitchOffMainThreadAsync();
            // The existence check makes deleting a missing file a no-op.
            if (File.Exists(Path))
                File.Delete(Path); 
        }

        public async Task<bool> IsReadableAsync()
        {
            await SwitchOffMainThreadAsync();
            return IsOpenable(FileAccess.Read);
        }

        public async Task<bool> IsWritableAsync()
        {
            await SwitchOffMainThreadAsync();
            // A missing file counts as writable because a later write would create it.
            if (!File.Exists(Path))
                return true;
            return IsOpenable(FileAccess.ReadWrite);
        }

        bool IsOpenable(FileAccess fileAccess)
        {
            // Any failure to open, whether missing file, lock or permission, is reported as false
            // rather than thrown.
            try
            {
                using (File.Open(Path, FileMode.Open, fileAccess, FileShare.Delete | FileShare.Read | FileShare.Write))
                {
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<long> GetSizeAsync()
        {
            await SwitchOffMainThreadAsync();
            // A missing file reports size 0 instead of throwing.
            if (!File.Exists(Path))
                return 0;

            try
            {
                return new FileInfo(Path).Length;
            }
            catch (UnauthorizedAccessException)
            {
                // Fallback when FileInfo is denied: the length is read from an opened read stream
                // instead.
                using (var stream = await ReadStreamAsync())
                    return stream.Length;
            }
        }

        public async Task<string> GetHash()
        {
            using (var md5 = MD5.Create())
            using (var stream = await ReadStreamAsync())
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
        }

        public async Task<string> ReadStringAsync()
        {
            await SwitchOffMainThreadAsync();
            return File.ReadAllText(Path);
        }

        public async Task<Stream> ReadStreamAsync()
        {
            await SwitchOffMainThreadAsync();
            return File.Open(Path, FileMode.Open, FileAccess.Read, FileShare.Delete | FileShare.Read | FileShare.Write);
        }

        public async Task<Stream> GetWritableStreamAsync()
        {
            await SwitchOffMainThreadAsync();
            await Folder.EnsureExistsAsync();
            // FileMode.Create truncates an existing file or creates a new one; the caller owns and
            // must dispose the returned stream.
            return File.Open(Path, FileMode.Create, FileAccess.ReadWrite, FileShare.Delete | FileShare.Read | FileShare.Write);
        }

        public async Task WriteStringAsync(string content)
        {
            await SwitchOffMainThreadAsync();
            await Folder.EnsureExistsAsync();
            File.WriteAllText(Path, content);
        }

        public async Task WriteStreamAsync(Stream content, CancellationToken? cancellationToken = null)
        {
            using (Stream fileStream = await GetWritableStreamAsync())
            {
                // Without a token, the copy uses the default buffer and any exception propagates.
                if (cancellationToken == null)
                {
                    await content.CopyToAsync(fileStream);
                }
                else
                {
                    await WriteFileCancelable(content, cancellationToken.Value, fileStream);
                }
            }
        }

        async Task WriteFileCancelable(Stream content, CancellationToken cancellationToken, Stream fileStream)
        {
            bool isCanceled = false;
            try
            {
                // Writes into the stream opened by WriteStreamAsync, which disposes it after this
                // returns.
                await content.CopyToAsync(fileStream, WRITE_BUFFER_SIZE, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                isCanceled = true;
            }
            catch (Exception e)
            {
                var fullType = e.GetType().FullName;
                // Matched by full type name as a string, so this code needs no reference to
                // Android types.
                if (fullType.Equals("Java.IO.EOFException"))
                {
                    // Android doesn't guarantee complete download, so just accept it
                }
                else
                {
                    throw;
                }
            }
            // On cancellation the partly written file is deleted and the cancellation is not
            // rethrown, so the caller sees a normal completion.
            if (isCanceled)
                await DeleteAsync();
        }
    }
}
