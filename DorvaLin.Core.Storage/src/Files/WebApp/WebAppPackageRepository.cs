/*
 * Serves locally stored zip content packages for custom widgets and for the web API, downloading a
 * package from the online backend when its stored etag differs from the content hash in the
 * current definition. Each file name maps to a shared reference entry that holds a one-slot lock
 * and a count of handed-out WebAppPackage handles. While handles are live, downloads go to a
 * sibling ".update" file, which a later load promotes over the package once the count is back to
 * zero. UpdatePackagesAsync overrides the API hash and registers extra widget definitions, and the
 * first package request queues deletion of widget zips that no definition backs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Storage;
using VelreRa.Util;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Rest;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Custom;

namespace DorvaLin.Core.Storage.Files.WebApp
{
    public class WebAppPackageRepository : IWebAppPackageRepository
    {
        /// <summary>
        /// Bookkeeping shared by every caller that resolves the same file name: the semaphore
        /// serializes load, promote and delete steps, and the count lets load and clean-up avoid
        /// replacing or deleting a file that still has live handles.
        /// </summary>
        private class WebPackageFileReference
        {
            /// <summary>
            /// Changed only through Interlocked, so a handle can release its count on any thread
            /// without taking the semaphore.
            /// </summary>
            private int _referenceCount;

            public int ReferenceCount => _referenceCount;

            public async Task LockAsync()
            {
                await _lock.WaitAsync();
            }

            public void Unlock()
            {
                _lock.Release();
            }

            public void AddReference()
            {
                Interlocked.Increment(ref _referenceCount);
            }

            public void RemoveReference()
            {
                Interlocked.Decrement(ref _referenceCount);
            }

            /// <summary>
            /// An initial count of 1 makes this a mutual-exclusion lock; it is not reentrant, so a
            /// holder must not call LockAsync again on the same reference.
            /// </summary>
            private readonly SemaphoreSlim _lock = new SemaphoreSlim(1);
        }

        private static readonly ILogger Logger = LogManager.Get<WebAppPackageRepository>();

        private const string PACKAGES_FOLDER = "Packages";
        private const string WIDGETS_FOLDER = "Widgets";

        private readonly IDefinitionRepository _definitionRepository;
        private readonly IStorageItemRepository _storageItemRepository;
        private readonly IOnlineBackend _onlineBackend;
        /// <summary>
        /// Widget definitions registered by UpdatePackagesAsync; TryGetCustomWidgetDefinition
        /// consults them before the definition repository.
        /// </summary>
        private readonly SessionAwareLazy<Dictionary<string, CustomWidgetDefinition>> _additionalCustomWidgets;
        /// <summary>
        /// Keyed by file name only, such as "api.zip" or "{widgetId}.zip", so API and widget files
        /// must not share a name.
        /// </summary>
        private readonly SessionAwareLazy<ConcurrentDictionary<string, WebPackageFileReference>> _packageReferences;
        private readonly AsyncQueue _backgroundOperations = new AsyncQueue();

        /// <summary>
        /// Starts at 0; the first Get call flips it to 1 so the clean-up scan runs at most once per
        /// instance.
        /// </summary>
        private int _cleanUpStarted;

        private string _webApiContentPackageHashOverride;
        /// <summary>
        /// A non-empty override from UpdatePackagesAsync wins; otherwise the definition
        /// repository's WebApi hash is used, which is null when WebApi is null.
        /// </summary>
        private string WebApiContentPackageHash
        {
            get
            {
                if (string.IsNullOrEmpty(_webApiContentPackageHashOverride))
                {
                    return _definitionRepository.WebApi?.ContentPackageHash;
                }
                return _webApiContentPackageHashOverride;
            }
        }


        public WebAppPackageRepository(IDefinitionRepository definitionRepository, IStorageItemRepository storageItemRepository, IOnlineBackend onlineBackend, ISessionAwareCacheManager cacheManager)
        {
            _definitionRepository = definitionRepository;
            _storageItemRepository = storageItemRepository;
            _onlineBackend = onlineBackend;
            _packageReferences = new SessionAwareLazy<ConcurrentDictionary<string, WebPackageFileReference>>(cacheManager, () => new ConcurrentDictionary<string, WebPackageFileReference>());
            _additionalCustomWidgets = new SessionAwareLazy<Dictionary<string, CustomWidgetDefinition>>(cacheManager, () => new Dictionary<string, CustomWidgetDefinition>());
        }

        public async Task<IWebAppPackage> GetWidgetPackageAsync(string appId, string widgetId, CancellationToken? cancellationToken = null)
        {
            await ExecuteCleanUpOnceAsync();

            // Widgets with no definition or an empty content hash have no package, so null is
            // returned before storage is touched.
            if (!TryGetCustomWidgetDefinition(widgetId, out var widgetDefinition))
            {
                return null;
            }

            var packageFile = GetWebWidgetPackageFile(widgetId);
            try
            {
                // The definition's ContentPackageHash is the expected etag; the loader receives
                // the currently stored etag so the backend can answer with NotModifiedException.
                return await GetPackageAsync(packageFile, widgetDefinition.ContentPackageHash, etag => _onlineBackend.GetWidgetContentPackage(appId, widgetId, etag, cancellationToken));
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so callers can stop; any other failure is logged and
                // reported as null.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Error("Failed loading local web app package for widget: " + widgetId, ex);
                return null;
            }
        }

        public async Task<IWebAppPackage> GetApiPackageAsync(CancellationToken? cancellationToken = null)
        {
            await ExecuteCleanUpOnceAsync();

            if (string.IsNullOrEmpty(WebApiContentPackageHash))
            {
                return null;
            }

            var packageFile = GetApiPackageFile();
            try
            {
                return await GetPackageAsync(packageFile, WebApiContentPackageHash, etag => _onlineBackend.GetApiContentPackage(etag, cancellationToken));
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Error("Failed loading local web app api content", ex);
                return null;
            }
        }

        /// <summary>
        /// Under the file's lock, brings the package up to date and hands out a handle. Download
        /// failures are logged and swallowed so an older stored file can still be served; null
        /// comes back only when no file exists at all.
        /// </summary>
        private async Task<IWebAppPackage> GetPackageAsync(ICrossPlatformFile packageFile, string definitionEtag, Func<string, Task<StreamWithETag>> contentPackageLoader)
        {
            var packageFileReference = GetPackageFileReference(packageFile);
            await packageFileReference.LockAsync();
            try
            {
                try
                {
                    await LoadPackageAsync(packageFile, definitionEtag, packageFileReference, contentPackageLoader);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Logger.Error("Failed downloading package", ex);
                }

                if (!await packageFile.ExistsAsync())
                {
                    return null;
                }

                // The count is raised before the lock is released, so a concurrent load or
                // clean-up cannot replace or delete the file in between; RemoveReference is passed
                // to the package as the way to release it.
                packageFileReference.AddReference();
                return new WebAppPackage(packageFile, packageFileReference.RemoveReference);
            }
            finally
            {
                packageFileReference.Unlock();
            }
        }

        public async Task UpdatePackagesAsync(string apiContentPackageHash, IEnumerable<CustomWidgetDefinition> widgetDefinitions, CancellationToken? cancellationToken = null)
        {
            // The new hash and cleared extra widgets are visible to lookups before any download
            // finishes.
            _webApiContentPackageHashOverride = apiContentPackageHash;
            _additionalCustomWidgets.Clear();

            await UpdatePackageAsync(GetApiPackageFile(), apiContentPackageHash, etag => _onlineBackend.GetApiContentPackage(etag, cancellationToken));

            // Only widgets with a content hash are registered and downloaded; a repeated Id
            // overwrites the earlier entry in the map.
            foreach (var widgetDefinition in widgetDefinitions.Where(widget => !string.IsNullOrEmpty(widget.ContentPackageHash)))
            {
                _additionalCustomWidgets.Value[widgetDefinition.Id] = widgetDefinition;
                // Only the namespace part of the widget id is used, as the app id for the backend
                // request.
                widgetDefinition.Id.ExtractNamespaceAndId(out var appId, out string _);
                var packageFile = GetWebWidgetPackageFile(widgetDefinition.Id);
                await UpdatePackageAsync(packageFile, widgetDefinition.ContentPackageHash, etag => _onlineBackend.GetWidgetContentPackage(appId, widgetDefinition.Id, etag, cancellationToken));
            }

            // Same locked load as GetPackageAsync, but it neither checks for the file nor hands
            // out a handle.
            async Task UpdatePackageAsync(ICrossPlatformFile packageFile, string definitionEtag, Func<string, Task<StreamWithETag>> contentPackageLoader)
            {
                var packageFileReference = GetPackageFileReference(packageFile);
                await packageFileReference.LockAsync();
                try
                {
                    try
                    {
                        await LoadPackageAsync(packageFile, definitionEtag, packageFileReference, contentPackageLoader);
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Failed downloading package", ex);
                    }
                }
                finally
                {
                    packageFileReference.Unlock();
                }
            }
        }

        /// <summary>
        /// The caller must hold the reference's lock. The reference count decides whether the
        /// package file may be rewritten in place.
        /// </summary>
        private async Task LoadPackageAsync(ICrossPlatformFile packageFile, string definitionEtag, WebPackageFileReference packageFileReference, Func<string, Task<StreamWithETag>> contentPackageLoader)
        {
            var updateFile = GetUpdateFile(packageFile);

            // With no live handles, a pending .update file is moved over the package; its etag is
            // read before the metadata is cleared so it can be reapplied to the package after the
            // move.
            if (packageFileReference.ReferenceCount == 0)
            {
                if (await updateFile.ExistsAsync())
                {
                    var updateEtag = await updateFile.GetEtagAsync();
                    await updateFile.ClearMetadataAsync();
                    await updateFile.MoveToAsync(packageFile);
                    await packageFile.SetEtagAsync(updateEtag);
                }

                var etag = await packageFile.GetEtagAsync();
                // Example: stored etag "a1", definition "b2" downloads straight into the package
                // file, sending "a1"; equal etags skip the request.
                if (etag != definitionEtag)
                {
                    await DownloadContentPackageAsync(packageFile, etag, contentPackageLoader);
                }
                return;
            }

            // With live handles the package file is left untouched; the newest local version is
            // the .update file's etag if one exists, and any download goes into .update to be
            // promoted on a later load.
            var packageEtag = await updateFile.ExistsAsync()
                ? await updateFile.GetEtagAsync()
                : await packageFile.GetEtagAsync();
            if (packageEtag != definitionEtag)
            {
                await DownloadContentPackageAsync(updateFile, packageEtag, contentPackageLoader);
            }
        }

        /// <summary>
        /// Writes the loader's stream into the file and stores the response ETag. No connection or
        /// not-modified leaves the file as it was; any other exception reaches the caller, which
        /// logs it.
        /// </summary>
        private async Task DownloadContentPackageAsync(ICrossPlatformFile packageFile, string etag, Func<string, Task<StreamWithETag>> packageContentLoader)
        {
            try
            {
                var fullPackage = await packageContentLoader(etag);
                using (var packageStream = await packageFile.GetWritableStreamAsync())
                {
                    await fullPackage.Stream.CopyToAsync(packageStream);
                    await packageFile.SetEtagAsync(fullPackage.ETag);
                }
            }
            catch (NoConnectionException)
            {
                // ignored
            }
            catch (NotModifiedException)
            {
                // ignored
            }
        }

        private bool TryGetCustomWidgetDefinition(string widgetId, out CustomWidgetDefinition widgetDefinition)
        {
            // A matching extra definition with an empty hash falls through to the repository
            // lookup; both paths require a non-empty content hash.
            if (_additionalCustomWidgets.IsValueCreated && _additionalCustomWidgets.Value.TryGetValue(widgetId, out widgetDefinition) && !string.IsNullOrEmpty(widgetDefinition.ContentPackageHash))
            {
                return true;
            }

            return _definitionRepository.CustomWidgets.TryGetCustomWidgetDefinition(widgetId, out widgetDefinition) && !string.IsNullOrEmpty(widgetDefinition.ContentPackageHash);
        }

        private WebPackageFileReference GetPackageFileReference(ICrossPlatformFile contentFile)
        {
            // GetOrAdd returns the existing entry when the name is present, so every caller for
            // one name shares one lock and count.
            return _packageReferences.Value.GetOrAdd(contentFile.Name, new WebPackageFileReference());
        }

        private ICrossPlatformFile GetWebWidgetPackageFile(string widgetId)
        {
            return _storageItemRepository.WebContentFolder.GetSubFolder(PACKAGES_FOLDER, WIDGETS_FOLDER).GetFile($"{widgetId}.zip", new ContentType("application/zip"));
        }

        private ICrossPlatformFile GetApiPackageFile()
        {
            return _storageItemRepository.WebContentFolder.GetSubFolder(PACKAGES_FOLDER).GetFile("api.zip", new ContentType("application/zip"));
        }

        private ICrossPlatformFile GetUpdateFile(ICrossPlatformFile file)
        {
            // Sibling in the same folder with the same content type, e.g. "api.zip" becomes
            // "api.zip.update".
            return file.Folder.GetFile(file.Name + ".update", file.ContentType);
        }

        private async Task ExecuteCleanUpOnceAsync()
        {
            // Exchange returns the previous value, so only the first caller sees 0 and scans;
            // later callers return at once, even while that scan is still running.
            if (Interlocked.Exchange(ref _cleanUpStarted, 1) == 1)
            {
                return;
            }

            var files = await _storageItemRepository.WebContentFolder.GetSubFolder(PACKAGES_FOLDER, WIDGETS_FOLDER).GetFilesAsync();

            // A widget zip is unused when its name without extension has no definition with a
            // content hash, e.g. "w1.zip" with no "w1" definition. The scan runs inline, while
            // deletion is queued.
            var filesToRemove = files
                .Where(file => file.GetExtensionWithoutDot() == "zip")
                .Where(file => !TryGetCustomWidgetDefinition(file.GetNameWithoutExtension(), out _))
                .ToArray();

            if (filesToRemove.Any())
            {
                _backgroundOperations.Enqueue(() => RemovedUnusedPackagesAsync(filesToRemove));
            }
        }

        /// <summary>
        /// The first exception aborts the rest of the batch and is logged, not rethrown.
        /// </summary>
        private async Task RemovedUnusedPackagesAsync(IReadOnlyCollection<ICrossPlatformFile> packageFiles)
        {
            try
            {
                foreach (var packageFile in packageFiles)
                {
                    await RemoveUnusedPackageAsync(packageFile);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to clean up packages.", ex);
            }
        }

        private async Task RemoveUnusedPackageAsync(ICrossPlatformFile packageFile)
        {
            var referenceCount = GetPackageFileReference(packageFile);
            // Files with live handles are skipped; the count is read before the lock is taken.
            if (referenceCount.ReferenceCount != 0)
            {
                return;
            }

            await referenceCount.LockAsync();
            try
            {
                // Both the zip and its .update sibling are removed under the lock, so a load of
                // the same name cannot interleave; the .update file is not listed by the scan
                // because its extension is not "zip".
                await packageFile.ClearMetadataAsync();
                await packageFile.DeleteAsync();

                var updateFile = GetUpdateFile(packageFile);
                await updateFile.ClearMetadataAsync();
                await updateFile.DeleteAsync();
            }
            finally
            {
                referenceCount.Unlock();
            }
        }

        /// <summary>
        /// Awaits every queued clean-up operation, such as the deletion queued by the first package
        /// request.
        /// </summary>
        internal async Task FinishBackgroundOperationsAsync()
        {
            await _backgroundOperations.ProcessAllAsync();
        }
    }
}
