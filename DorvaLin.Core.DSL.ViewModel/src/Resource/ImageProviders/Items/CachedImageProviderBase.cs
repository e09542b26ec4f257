/*
 * Caches image files in a subfolder of the repository's image cache folder, chosen by the
 * subclass, and fills them from either a stream factory or a callback that writes the file itself.
 * Load methods fill a file only when it is missing. The stream refresh writes over the cached
 * file, while the callback refresh writes a fresh temporary file and moves it into place. Every
 * fill goes through ExecuteImageOperation, which lets concurrent callers for one file path share a
 * single running task and drops that task when it ends. Progress trackers are finished in finally
 * blocks, so they close even when the work throws.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using VelreRa.Storage;

using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Storage.Files;

using LorleRix.Backend.Exceptions;

namespace DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.Items
{
    public abstract class CachedImageProviderBase
    {
        /// <summary>
        /// Holds in-flight operations keyed by file path, so that simultaneous requests for one
        /// image file share a single task.
        /// </summary>
        private readonly IDictionary<string, Task> _imageLoadTasks = new ConcurrentDictionary<string, Task>();

        private readonly IStorageItemRepository _storageItemRepository;

        protected CachedImageProviderBase(IStorageItemRepository storageItemRepository)
        {
            _storageItemRepository = storageItemRepository;
        }

        /// <summary>
        /// These are the path segments of the subfolder under the image cache folder; the property
        /// is read on every call, so each request uses its current value.
        /// </summary>
        protected abstract string[] StorageFolder { get; }


        protected async Task<ICrossPlatformFile> LoadImageAsync(string imageFileName, Func<Task<Stream>> getStreamFunc, IProgressTracker progressTracker = null)
        {
            var imageFile = GetImageFile(StorageFolder, imageFileName);
            progressTracker?.Start();
            try
            {
                // If a request for the same path is already running, this awaits that task
                // instead, so getStreamFunc is never called and the file is returned once the
                // other task ends.
                await ExecuteImageOperation(imageFile, getStreamFunc, WriteStreamToFileIfFileNotExists);
                return imageFile;
            }
            finally
            {
                progressTracker?.Finish();
            }
        }


        protected async Task<ICrossPlatformFile> LoadImageAsync(string imageFileName, Func<ICrossPlatformFile, Task> saveToFileFunc, IProgressTracker progressTracker = null)
        {
            var imageFile = GetImageFile(StorageFolder, imageFileName);
            progressTracker?.Start();
            try
            {
                await ExecuteImageOperation(imageFile, saveToFileFunc, SaveToFileIfFileNotExists);
                return imageFile;
            }
            finally
            {
                progressTracker?.Finish();
            }
        }


        protected async Task<ICrossPlatformFile> RefreshImageAsync(string imageFileName, Func<ICrossPlatformFile, Task> saveToFileFunc, IProgressTracker progressTracker = null)
        {
            var imageFile = GetImageFile(StorageFolder, imageFileName);
            // The stale temporary file is deleted first so that the skip-if-exists strategy below
            // does not mistake it for a finished save, and the callback actually runs.
            var tempImageFile = await GetNewTempFile(imageFileName);

            progressTracker?.Start();
            try
            {
                await ExecuteImageOperation(tempImageFile, saveToFileFunc, SaveToFileIfFileNotExists);
                // The callback may leave the temp file unwritten; then the cached image is kept as
                // it was, and its file is still returned.
                if (await tempImageFile.ExistsAsync())
                    await tempImageFile.MoveToAsync(imageFile);

                return imageFile;
            }
            catch (NotFoundException)
            {
                // A NotFoundException from the save also removes the cached copy, and null tells
                // the caller there is no image.
                await imageFile.DeleteAsync();
                return null;
            }
            finally
            {
                progressTracker?.Finish();
            }
        }

        protected async Task RefreshImageAsync(string imageFileName, Func<Task<Stream>> imageLoadFunc)
        {
            var imageFile = GetImageFile(StorageFolder, imageFileName);
            // Unlike loading, this writes without checking for an existing file, so any non-null
            // stream replaces the cached image.
            await ExecuteImageOperation(imageFile, imageLoadFunc, WriteStreamToFile);
        }

        protected async Task ClearCachedImageAsync(string imageFileName)
        {
            var imageFile = GetImageFile(StorageFolder, imageFileName);
            try
            {
                // Failures while checking or deleting are swallowed, so clearing an image never
                // throws to the caller.
                if (await imageFile.ExistsAsync())
                    await imageFile.DeleteAsync();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private ICrossPlatformFile GetImageFile(string[] imageCacheFolderName, string imageFileName)
        {
            return _storageItemRepository.ImageCacheFolder.GetSubFolder(imageCacheFolderName).GetFile(imageFileName);
        }

        private async Task ExecuteImageOperation(ICrossPlatformFile imageFile, Func<Task<Stream >> getStreamFunc, Func<ICrossPlatformFile, Func<Task<Stream>>, Task> saveStreamToFileStrategy)
        {
            // Operations are deduplicated by the file's path, so a request for a file of the same
            // name in another folder does not await this one's task.
            string key = imageFile.Path;
            Task task;
            // A second caller joins the first caller's task even if it passed a different
            // strategy; for example, a stream refresh that arrives during a load awaits the load,
            // which leaves an existing file untouched. An exception from the shared task reaches
            // every caller awaiting it.
            if (_imageLoadTasks.TryGetValue(key, out task))
            {
                await task;
            }
            else
            {
                task = saveStreamToFileStrategy.Invoke(imageFile, getStreamFunc);
                _imageLoadTasks[key] = task;
                try
                {
                    await task;
                }
                finally
                {
                    // The entry is removed in finally, even after a failure, so the next request
                    // for the path starts a new operation instead of rejoining a finished or
                    // faulted task.
                    _imageLoadTasks.Remove(key);
                }
            }
        }

        private async Task ExecuteImageOperation(ICrossPlatformFile imageFile, Func<ICrossPlatformFile, Task> saveToFileFunc, Func<ICrossPlatformFile, Func<ICrossPlatformFile, Task>, Task> fileSavingStrategy)
        {
            string key = imageFile.Path;
            Task task;
            if (_imageLoadTasks.TryGetValue(key, out task))
            {
                await task;
            }
            else
            {
                task = fileSavingStrategy.Invoke(imageFile, saveToFileFunc);
                _imageLoadTasks[key] = task;
                try
                {
                    await task;
                }
                finally
                {
                    _imageLoadTasks.Remove(key);
                }
            }
        }

        private async Task WriteStreamToFileIfFileNotExists(ICrossPlatformFile imageFile, Func<Task<Stream>> getStreamFunc)
        {
            if (await imageFile.ExistsAsync()) return;

            await WriteStreamToFile(imageFile, getStreamFunc);
        }

        private async Task WriteStreamToFile(ICrossPlatformFile imageFile, Func<Task<Stream>> getStreamFunc)
        {
            var resourceStream = await getStreamFunc();
            // A null stream means there is nothing to write, so the file stays absent or
            // unchanged.
            if (resourceStream == null) return;
            await imageFile.WriteStreamAsync(resourceStream);
        }

        private async Task SaveToFileIfFileNotExists(ICrossPlatformFile imageFile, Func<ICrossPlatformFile, Task> saveToFileFunc)
        {
            // An existing file counts as already cached, so the callback runs only for a missing
            // file.
            if (await imageFile.ExistsAsync()) return;
            await saveToFileFunc(imageFile);
        }

        private async Task<ICrossPlatformFile> GetNewTempFile(string imageFileName)
        {
            var imageFile = _storageItemRepository.GetTemporaryFile(imageFileName);
            if (await imageFile.ExistsAsync())
                await imageFile.DeleteAsync();
            return imageFile;
        }
    }
}
