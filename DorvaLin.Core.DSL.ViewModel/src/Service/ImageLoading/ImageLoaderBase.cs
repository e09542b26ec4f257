/*
 * Stores images as files in a subfolder of the image cache folder chosen by each derived class,
 * and offers load, refresh and clear operations on them by file name. Loads write a file only when
 * it is absent; refreshes replace it, one overload doing so through a temporary file. Every write
 * passes through an ExecuteImageOperation overload, which records the running task per file path
 * in _imageLoadTasks and hands that task to later callers. Optional progress trackers are started
 * before the write and finished after it, even when it throws.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Storage.LocalFileStorage;
using VelreRa.Storage;
using System.IO;
using DorvaLin.Core.Framework.Common.Progress;
using LorleRix.Backend.Interface.Http.Exception;

namespace DorvaLin.Core.DSL.ViewModel.Service.ImageLoading
{
    /// <summary>
    /// Base for loaders that cache downloaded images as files, and run at most one write per file
    /// at a time.
    /// </summary>
    public abstract class ImageLoaderBase
    {
        private readonly IDeviceDependentSizeCalculator _deviceDependentSizeCalculator;
        private readonly IStorageItemRepository _storageItemRepository;

        /// <summary>
        /// Folder segments under the image cache folder, set by each subclass, such as AppIcons or
        /// ListIcons.
        /// </summary>
        protected abstract string[] StorageFolder { get; }

        /// <summary>
        /// Maps a file path to its running save, so concurrent requests for the same file await one
        /// download instead of starting another.
        /// </summary>
        private readonly IDictionary<string, Task> _imageLoadTasks = new ConcurrentDictionary<string, Task>();

        protected ImageLoaderBase(IDeviceDependentSizeCalculator deviceDependentSizeCalculator, IStorageItemRepository storageItemRepository)
        {
            _deviceDependentSizeCalculator = deviceDependentSizeCalculator;
            _storageItemRepository = storageItemRepository;
        }

        protected int ConvertPointsToPixels(double points)
        {
            return _deviceDependentSizeCalculator.ConvertPointsToPixels(points);
        }

        /// <summary>
        /// The returned handle is the cache location whether or not anything was written. If the
        /// file already exists the stream getter is never called, and if the getter returns null no
        /// file is created.
        /// </summary>
        protected async Task<ICrossPlatformFile> LoadImageAsync(string imageFileName, Func<Task<Stream>> getStreamFunc, IProgressTracker progressTracker = null)
        {
            var imageFile = GetImageFile(StorageFolder, imageFileName);

            progressTracker?.Start();

            try
            {
                await ExecuteImageOperation(imageFile, getStreamFunc, WriteStreamToFileIfFileNotExists);
            }
            finally
            {
                progressTracker?.Finish();
            }

            return imageFile;
        }

        /// <summary>
        /// Here the callback writes into the file itself, and it is invoked only when the file does
        /// not exist yet.
        /// </summary>
        protected async Task<ICrossPlatformFile> LoadImageAsync(string imageFileName, Func<ICrossPlatformFile, Task> saveToFileFunc, IProgressTracker progressTracker = null)
        {
            var imageFile = GetImageFile(StorageFolder, imageFileName);

            progressTracker?.Start();

            try
            {
                await ExecuteImageOperation(imageFile, saveToFileFunc, SaveToFileIfFileNotExists);
            }
            finally
            {
                progressTracker?.Finish();
            }

            return imageFile;
        }

        /// <summary>
        /// The new image is written to a fresh temporary file and moved over the cache file only if
        /// the temporary file exists afterwards, so a callback that writes nothing leaves the
        /// cached image in place. In this method the running-task map is keyed by the temporary
        /// file's path.
        /// </summary>
        protected async Task<ICrossPlatformFile> RefreshImageAsync(string imageFileName, Func<ICrossPlatformFile, Task> saveToFileFunc, IProgressTracker progressTracker = null)
        {
            var imageFile = GetImageFile(StorageFolder, imageFileName);
            // Obtained before the tracker starts, so a failure here throws without Start or Finish
            // being called.
            var tempFile = await GetNewTempFile(imageFileName);

            progressTracker?.Start();
            
            try
            {
                await ExecuteImageOperation(tempFile, saveToFileFunc, SaveToFileIfFileNotExists);

                if (await tempFile.ExistsAsync())
                    await tempFile.MoveToAsync(imageFile);
            }
            catch (NotFoundException)
            {
                // A NotFoundException from the callback or the move deletes the cached file, and
                // the method then returns null instead of the file.
                await imageFile.DeleteAsync();
                return null;
            }
            finally
            {
                progressTracker?.Finish();
            }

            return imageFile;
        }

        /// <summary>
        /// Unlike the loads, this always fetches and overwrites the cache file directly; a null
        /// stream leaves the old file as it was.
        /// </summary>
        protected async Task RefreshImageAsync(string imageFileName, Func<Task<Stream>> imageLoadFunc)
        {
            var imageFile = GetImageFile(StorageFolder, imageFileName);
            await ExecuteImageOperation(imageFile, imageLoadFunc, WriteStreamToFile);
        }

        /// <summary>
        /// Any exception from the existence check or the delete is swallowed, so a failing clear is
        /// silent to the caller.
        /// </summary>
        protected async Task ClearCachedImageAsync(string imageFileName)
        {
            var imageFile = GetImageFile(StorageFolder, imageFileName);

            try
            {
                if (await imageFile.ExistsAsync())
                    await imageFile.DeleteAsync();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// default(ContentType) is passed, so the file is addressed by its name alone.
        /// </summary>
        private ICrossPlatformFile GetImageFile(string[] imageCacheFolderName, string imageFileName)
        {
            return _storageItemRepository.ImageCacheFolder
                                         .GetSubFolder(imageCacheFolderName)
                                         .GetFile(imageFileName, default(ContentType));
        }

        /// <summary>
        /// The key is the file's full path, so the same name in different storage folders gives
        /// separate entries. Example: two list rows ask for H_48.png at once; the first registers
        /// its task, and the second awaits it and writes nothing.
        /// </summary>
        private async Task ExecuteImageOperation(ICrossPlatformFile imageFile, Func<Task<Stream>> getStreamFunc, Func<ICrossPlatformFile, Func<Task<Stream>>, Task> saveStreamToFileStrategy)
        {
            var imageFileName = imageFile.Path;
            Task imageOperationTask;
            // A running operation for the same file is awaited instead; the caller then gets the
            // file that operation produced, and its exception if it failed.
            if (_imageLoadTasks.TryGetValue(imageFileName, out imageOperationTask))
            {
                await imageOperationTask;
                return;
            }

            imageOperationTask = saveStreamToFileStrategy.Invoke(imageFile, getStreamFunc);
            _imageLoadTasks[imageFileName] = imageOperationTask;

            try
            {
                await imageOperationTask;
            }
            finally
            {
                // Removal in finally also clears failed tasks, so the next call after a failure
                // starts a new attempt.
                _imageLoadTasks.Remove(imageFileName);
            }
        }

        /// <summary>
        /// Same coordination as the stream overload, for callbacks that write the file themselves;
        /// both overloads share _imageLoadTasks.
        /// </summary>
        private async Task ExecuteImageOperation(ICrossPlatformFile imageFile, Func<ICrossPlatformFile, Task> saveToFileFunc, Func<ICrossPlatformFile, Func<ICrossPlatformFile, Task>, Task> fileSavingStrategy)
        {
            var imageFileName = imageFile.Path;
            Task imageOperationTask;
            if (_imageLoadTasks.TryGetValue(imageFileName, out imageOperationTask))
            {
                await imageOperationTask;
                return;
            }

            imageOperationTask = fileSavingStrategy.Invoke(imageFile, saveToFileFunc);
            _imageLoadTasks[imageFileName] = imageOperationTask;

            try
            {
                await imageOperationTask;
            }
            finally
            {
                _imageLoadTasks.Remove(imageFileName);
            }
        }

        /// <summary>
        /// The existence check runs inside the registered task, so waiters see the check and the
        /// write as one operation.
        /// </summary>
        private async Task WriteStreamToFileIfFileNotExists(ICrossPlatformFile imageFile, Func<Task<Stream>> getStreamFunc)
        {
            if (!await imageFile.ExistsAsync())
                await WriteStreamToFile(imageFile, getStreamFunc);
        }

        private async Task WriteStreamToFile(ICrossPlatformFile imageFile, Func<Task<Stream>> getStreamFunc)
        {
            // In the load path this runs only after the existence check, so an already cached file
            // costs no backend call.
            var stream = await getStreamFunc.Invoke();

            if (stream == null)
                return;
            
            await imageFile.WriteStreamAsync(stream);	
        }

        private async Task SaveToFileIfFileNotExists(ICrossPlatformFile imageFile, Func<ICrossPlatformFile, Task> saveToFileFunc)
        {
            if (!await imageFile.ExistsAsync())
                await saveToFileFunc.Invoke(imageFile);
        }

        /// <summary>
        /// Any leftover temporary file of the same name is deleted first, so
        /// SaveToFileIfFileNotExists on it will call the save callback.
        /// </summary>
        private async Task<ICrossPlatformFile> GetNewTempFile(string imageFileName)
        {
            var tempFile = _storageItemRepository.GetTemporaryFile(imageFileName, default(ContentType));

            if (await tempFile.ExistsAsync())
                await tempFile.DeleteAsync();

            return tempFile;
        }
    }
}
