/*
 * Serves files from a zip archive as web responses, treating entry paths as folders and files.
 * Archives are read through a pool of providers, each lazily opening its own stream from the
 * supplied delegate, so concurrent requests don't share one ZipArchive. The first OnAttached
 * builds the pool and the last OnDetached disposes it. A semaphore counts pooled providers, so a
 * request waits until one is free; a provider behind returned content stays out of the pool until
 * that content is disposed.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Handler
{
    public class ZipFolderWebRequestHandler : FolderWebRequestHandlerBase<string>, IWebRequestHandlerWithAttachEvents
    {
        /// <summary>
        /// Number of providers made with the pool, and so how many archives are read at once before
        /// further requests wait.
        /// </summary>
        private const int ZIP_POOL_SIZE = 4;

        public delegate Task<Stream> ZipStreamProvider();

        class ZipArchiveWebResponseContent : IWebResponseContent
        {
            private readonly ZipArchiveEntry _entry;
            private readonly Action _disposeAction;

            public ContentType ContentType => GetContentType();

            public long? Length => _entry.Length;

            public TimeSpan? CacheDuration => null;

            public ZipArchiveWebResponseContent(ZipArchiveEntry entry, Action disposeAction = null)
            {
                _entry = entry;
                _disposeAction = disposeAction;
            }

            public async Task WriteAsync(IWebResponseStream responseStream)
            {
                using (var stream = _entry.Open())
                {
                    await responseStream.WriteAsync(stream);
                }
            }

            private ContentType GetContentType()
            {
                // The extension is lowercased and its dot dropped before lookup, e.g. "Index.HTML"
                // gives "html"; no extension or an unknown one falls back to
                // application/octet-stream.
                var extension = Path.GetExtension(_entry.Name);
                if (!string.IsNullOrEmpty(extension) && MimeTypes.TryGetMimeTypeForExtension(
                    extension.ToLowerInvariant().Substring(1), out var contentType))
                {
                    return new ContentType(contentType);
                }

                return new ContentType("application/octet-stream");
            }

            public void Dispose() => _disposeAction?.Invoke();
        }

        class ZipArchiveProvider : IDisposable
        {
            private readonly ZipStreamProvider _streamProvider;
            private ZipArchive _zipArchive;

            public ZipArchiveProvider(ZipStreamProvider streamProvider)
            {
                _streamProvider = streamProvider;
            }

            /// <summary>
            /// Calls the stream delegate only on first use and reuses that archive afterwards; with
            /// leaveOpen false, disposing the archive also disposes the stream.
            /// </summary>
            public async Task<ZipArchive> GetAsync() {
                if (_zipArchive == null) {
                    var stream = await _streamProvider();
                    _zipArchive = new ZipArchive(stream, ZipArchiveMode.Read, false);
                }

                return _zipArchive;
            }

            public void Dispose() {
                _zipArchive?.Dispose();

                _zipArchive = null;
            }
        }

        private readonly ZipStreamProvider _streamProvider;
        private ConcurrentBag<ZipArchiveProvider> _zipArchiveProviderPool;
        private SemaphoreSlim _zipArchiveProviderPoolSemaphore;
        /// <summary>
        /// Counts OnAttached calls not yet matched by OnDetached; the pool exists while it is above
        /// zero.
        /// </summary>
        private int _attachCount;


        public ZipFolderWebRequestHandler(ZipStreamProvider streamProvider, bool allowCors = false) : base(string.Empty, allowCors)
        {
            _streamProvider = streamProvider;
        }


        public void OnAttached()
        {
            if (_attachCount == 0)
            {
                CreateArchiveProviderPool();
            }
            _attachCount++;
        }

        public void OnDetached()
        {
            _attachCount--;
            if (_attachCount == 0)
            {
                DisposeArchiveProviderPool();
            }
        }

        private void CreateArchiveProviderPool()
        {
            _zipArchiveProviderPool = new ConcurrentBag<ZipArchiveProvider>();
            // Starts at zero and is released once per provider added, so its count tracks the
            // pooled providers: four after this loop.
            _zipArchiveProviderPoolSemaphore = new SemaphoreSlim(0);
            for (var i = 0; i < ZIP_POOL_SIZE; i++)
            {
                PutZipArchiveProvider(new ZipArchiveProvider(_streamProvider));
            }
        }

        private void DisposeArchiveProviderPool()
        {
            if (_zipArchiveProviderPool == null)
            {
                return;
            }

            // Only providers in the bag are disposed here; lent ones are disposed by their
            // content's dispose action, which sees that the pool has changed.
            var zipArchiveProviders = _zipArchiveProviderPool.ToArray();
            _zipArchiveProviderPool = null;
            _zipArchiveProviderPoolSemaphore = null;
            foreach (var zipArchiveProvider in zipArchiveProviders)
            {
                zipArchiveProvider.Dispose();
            }
        }

        protected override string GetSubFolder(string folder, string subFolderName)
        {
            return Combine(folder, subFolderName);
        }

        protected override async Task<bool> FolderExistsAsync(string folder)
        {
            if (_zipArchiveProviderPool == null)
            {
                return false;
            }
            var zipArchiveProvider = await GetZipArchiveProviderAsync();
            try
            {
                var zipArchive = await zipArchiveProvider.GetAsync();
                // Case-insensitive character prefix match on full entry names; the empty root
                // folder matches whenever the archive has any entry.
                return zipArchive.Entries.Any(entry => entry.FullName.StartsWith(folder, StringComparison.OrdinalIgnoreCase));
            }
            finally
            {
                PutZipArchiveProvider(zipArchiveProvider);
            }
        }

        protected override async Task<IWebResponseContent> GetFileContentAsync(string folder, string filename)
        {
            if (_zipArchiveProviderPool == null)
            {
                return null;
            }
            // Captured so the dispose action can tell whether a detach replaced or dropped the
            // pool while the content was alive.
            var zipArchiveProviderPool = _zipArchiveProviderPool;
            var zipArchiveProvider = await GetZipArchiveProviderAsync();
            try
            {
                var zipArchive = await zipArchiveProvider.GetAsync();
                // Folder "docs" and file "a.txt" give "docs/a.txt", compared case-insensitively
                // with each entry's full name.
                var entry = zipArchive.Entries.FirstOrDefault(e => e.FullName.Equals(
                    Combine(folder, filename),
                    StringComparison.OrdinalIgnoreCase));
                if (entry == null)
                {
                    PutZipArchiveProvider(zipArchiveProvider);
                    return null;
                }

                // The provider stays lent out until the content is disposed, since the entry
                // stream reads from its archive.
                return new ZipArchiveWebResponseContent(entry, () =>
                {
                    if (_zipArchiveProviderPool == zipArchiveProviderPool)
                    {
                        PutZipArchiveProvider(zipArchiveProvider);
                    }
                    else
                    {
                        zipArchiveProvider.Dispose();
                    }
                });
            }
            catch
            {
                // On any failure the provider goes back to the pool before the exception is
                // rethrown.
                PutZipArchiveProvider(zipArchiveProvider);
                throw;
            }
        }

        /// <summary>
        /// Blank or whitespace parts are skipped, so Combine("", "index.html") is "index.html" with
        /// no leading slash.
        /// </summary>
        private string Combine(params string[] parts) => string.Join("/", parts.Where(part => !string.IsNullOrWhiteSpace(part)));
        private async Task<ZipArchiveProvider> GetZipArchiveProviderAsync()
        {
            // Waits until a provider has been put back; if TryTake still fails, a fresh provider
            // is made instead.
            await _zipArchiveProviderPoolSemaphore.WaitAsync();
            if (!_zipArchiveProviderPool.TryTake(out var zipArchiveProvider))
            {
                return new ZipArchiveProvider(_streamProvider);
            }

            return zipArchiveProvider;
        }

        private void PutZipArchiveProvider(ZipArchiveProvider zipArchiveProvider)
        {
            _zipArchiveProviderPool.Add(zipArchiveProvider);
            // Each add is paired with one release so that one waiting request can take this
            // provider.
            _zipArchiveProviderPoolSemaphore.Release();
        }
    }
}
