/*
 * Does on-device storage housekeeping in two scopes. MaintainGlobalAsync deletes obsolete folders
 * and temporary folders, then moves older offline layouts into the current one.
 * MaintainSessionAsync only clears the document view store. Offline documents and cached product
 * images are first moved into OfflineRecordFiles under the data folder, and only afterwards is
 * that whole folder moved to OfflineFiles/RecordFiles. Deletions go through DeleteFolder, which
 * swallows exceptions, but failures during migration reach the caller.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.LocalFileStorage
{
    public class LocalFileStorageMaintainer : ILocalFileStorageMaintainer
    {
        private const string OFFLINE_DOCUMENTS = "OfflineDocuments";
        private const string IMAGE_CACHE = "ImageCache";
        private const string OFFLINE_FILES = "OfflineFiles";
        private const string OFFLINE_RECORD_FILES = "OfflineRecordFiles";
        private const string RECORD_FILES = "RecordFiles";

        private readonly IStorageProvider _storageProvider;
        private readonly IStorageItemRepository _storageItemRepository;

        public LocalFileStorageMaintainer(IStorageProvider storageProvider, IStorageItemRepository storageItemRepository)
        {
            _storageProvider = storageProvider;
            _storageItemRepository = storageItemRepository;
        }

        /// <summary>
        /// MigrateOfflineRecordFilesToOfflineFiles must run last because it moves the folder the
        /// two earlier steps write into. If it ran first, a later run would find RecordFiles
        /// already present, skip the move, and leave the newly migrated files behind.
        /// </summary>
        public async Task MaintainGlobalAsync()
        {
            await DeleteObsoleteFolders();

            await ClearTemporaryFiles();

            await MigrateOfflineDocumentsToOfflineRecordFiles();
            await MigrateCachedProductImagesToOfflineRecordFiles();
            await MigrateOfflineRecordFilesToOfflineFiles();
        }

        public async Task MaintainSessionAsync()
        {
            await ClearDocumentCache();
        }

        /// <summary>
        /// Record files are migrated only when OfflineRecordFiles does not exist yet. The old
        /// public folder is deleted either way, so when the target already exists its files are
        /// discarded.
        /// </summary>
        private async Task MigrateOfflineDocumentsToOfflineRecordFiles()
        {
            var oldFolder = _storageProvider.PublicFolder.GetSubFolder(OFFLINE_DOCUMENTS);
            var newFolder = _storageProvider.DataFolder.GetSubFolder(OFFLINE_RECORD_FILES);

            if (!await oldFolder.ExistsAsync())
            {
                return;
            }

            if (!await newFolder.ExistsAsync())
            {
                await MigrateOfflineDocuments(newFolder, oldFolder);
            }

            await oldFolder.DeleteAsync();
        }

        /// <summary>
        /// Moves cached product images into OfflineRecordFiles/BSPRODUCT/{guid}/IMAGE, creating the
        /// target first. Unlike the document migration, this runs even when OfflineRecordFiles
        /// already exists.
        /// </summary>
        private async Task MigrateCachedProductImagesToOfflineRecordFiles()
        {
            var oldFolder = _storageProvider.CacheFolder
                .GetSubFolder(IMAGE_CACHE)
                .GetSubFolder("DataObjectImages_BSPRODUCT");

            var newFolder = _storageProvider.DataFolder.GetSubFolder(OFFLINE_RECORD_FILES);

            if (!await oldFolder.ExistsAsync())
            {
                return;
            }

            await newFolder.EnsureExistsAsync();
            await MigrateCachedProductImages(newFolder, oldFolder);
            await oldFolder.DeleteAsync();
        }

        /// <summary>
        /// Returns early when RecordFiles already exists, so an earlier result is never
        /// overwritten. The OfflineFiles parent is created first so the moved folder has a place to
        /// land.
        /// </summary>
        private async Task MigrateOfflineRecordFilesToOfflineFiles()
        {
            var oldFolder = _storageProvider.DataFolder.GetSubFolder(OFFLINE_RECORD_FILES);

            var newFolder = _storageProvider.DataFolder
                .GetSubFolder(OFFLINE_FILES).GetSubFolder(RECORD_FILES);

            if (!await oldFolder.ExistsAsync())
            {
                return;
            }

            if (await newFolder.ExistsAsync())
            {
                return;
            }

            await _storageProvider.DataFolder.GetSubFolder(OFFLINE_FILES).EnsureExistsAsync();

            await oldFolder.MoveToAsync(newFolder);
        }

        /// <summary>
        /// Each subfolder name becomes the record folder name. Only the first file listed is moved,
        /// and it is renamed to the document file id. Further files stay in the old folder and are
        /// deleted with it by the caller.
        /// </summary>
        private static async Task MigrateOfflineDocuments(ICrossPlatformFolder newFolder, ICrossPlatformFolder oldFolder)
        {
            var newDocumentsFolder = newFolder.GetSubFolder("DOCUMENT");

            foreach (var folder in await oldFolder.GetFoldersAsync())
            {
                var newOfflineRecordFolder = newDocumentsFolder.GetSubFolder(folder.Name);

                var offlineFile = (await folder.GetFilesAsync()).FirstOrDefault();

                if (offlineFile != null)
                {
                    var newOfflineFile = newOfflineRecordFolder.GetFile(OfflineRecordFileIds.DocumentFileId);
                    await offlineFile.MoveToAsync(newOfflineFile);
                }
            }
        }

        /// <summary>
        /// Files whose names lack a valid GUID prefix are skipped and later deleted along with the
        /// old folder. The target name "IMAGE" equals ProductImageFileId.
        /// </summary>
        private static async Task MigrateCachedProductImages(ICrossPlatformFolder newFolder, ICrossPlatformFolder oldFolder)
        {
            var newProductImagesFolder = newFolder.GetSubFolder("BSPRODUCT");

            foreach (var oldImageFile in await oldFolder.GetFilesAsync())
            {
                if (oldImageFile == null)
                {
                    continue;
                }

                var gguid = GetGuidFromFileName(oldImageFile.Name);

                if (gguid == null)
                {
                    continue;
                }

                var guidFolder = newProductImagesFolder.GetSubFolder(gguid);
                await guidFolder.EnsureExistsAsync();
                var newImageFile = guidFolder.GetFile("IMAGE");

                await oldImageFile.MoveToAsync(newImageFile);
            }
        }

        /// <summary>
        /// Each deletion goes through DeleteFolder, so a failure on one folder does not stop the
        /// next.
        /// </summary>
        private async Task DeleteObsoleteFolders()
        {
            const string DocumentCache = "DocumentCache";
            const string TemporaryFiles = "TemporaryFiles";

            await DeleteFolder(_storageProvider.PublicFolder.GetSubFolder(DocumentCache));
            await DeleteFolder(_storageProvider.DataFolder.GetSubFolder(IMAGE_CACHE));
            await DeleteFolder(_storageProvider.DataFolder.GetSubFolder(TemporaryFiles));
        }

        private async Task ClearDocumentCache()
        {
            await _storageItemRepository.DocumentView.ClearAsync();
        }

        private async Task ClearTemporaryFiles()
        {
            foreach (var folder in _storageItemRepository.TemporaryFolders)
            {
                await DeleteFolder(folder);
            }
        }

        /// <summary>
        /// Any exception from DeleteAsync is discarded, so callers cannot tell whether the folder
        /// was removed.
        /// </summary>
        private async Task DeleteFolder(ICrossPlatformFolder folder)
        {
            try
            {
                await folder.DeleteAsync();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Returns the text before the first underscore if GUID.IsValid accepts it, otherwise null.
        /// For example, "X_Y_Z" splits into "X", "Y" and "Z", and only "X" is tested. A name with
        /// no underscore is tested as a whole.
        /// </summary>
        private static string GetGuidFromFileName(string fileName)
        {
            if (fileName == null)
            {
                return null;
            }

            var parts = fileName.Split(new[] { "_" }, StringSplitOptions.None);

            return GUID.IsValid(parts.FirstOrDefault()) ? parts.FirstOrDefault() : null;
        }
    }
}
