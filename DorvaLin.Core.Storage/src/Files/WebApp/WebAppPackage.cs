/*
 * Wraps one stored file as a web app package: its hash is the file's ETag, its stream is the
 * file's read stream, and its file list comes from opening that stream as a zip archive. Disposing
 * runs a caller-supplied cleanup action at most once.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;

namespace DorvaLin.Core.Storage.Files.WebApp
{
    internal class WebAppPackage : IWebAppPackage, IDisposable
    {
        protected static readonly ILogger Logger = LogManager.Get<WebAppPackage>();

        private readonly ICrossPlatformFile _contentFile;
        private Action _disposeAction;

        public WebAppPackage(ICrossPlatformFile contentFile, Action disposeAction)
        {
            _contentFile = contentFile;
            _disposeAction = disposeAction;
        }

        public async Task<string> GetHashAsync()
        {
            return await _contentFile.GetEtagAsync();
        }

        public async Task<string[]> GetFilesAsync()
        {
            try
            {
                // leaveOpen is false, so disposing the archive also closes the stream opened here.
                using (var archive = new ZipArchive(await GetStreamAsync(), ZipArchiveMode.Read, leaveOpen: false))
                {
                    return archive.Entries.Select(entry => entry.FullName).ToArray();
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether opening the stream or reading a malformed archive, is
                // logged and turned into an empty list instead of being thrown.
                Logger.Error("Failed reading package contents.", ex);
                return Array.Empty<string>();
            }
        }

        public Task<Stream> GetStreamAsync()
        {
            return _contentFile.ReadStreamAsync();
        }

        public void Dispose()
        {
            _disposeAction?.Invoke();
            // Clearing the action makes later Dispose calls do nothing.
            _disposeAction = null;
        }
    }
}
