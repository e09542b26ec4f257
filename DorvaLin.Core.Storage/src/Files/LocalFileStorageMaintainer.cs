/*
 * Performs one-off housekeeping and layout migrations on local file storage. MaintainGlobalAsync
 * deletes obsolete and temporary folders, then moves offline documents and cached product images
 * into an OfflineRecordFiles folder, and finally relocates that folder under OfflineFiles.
 * MaintainSessionAsync clears the document view cache and moves cached icons into a CraftyIcons
 * resources folder. Root folders come from the storage provider and app-specific folders from the
 * item repository.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Storage;
using System.Linq;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Files
{
    public class LocalFileStorageMaintainer : ILocalFileStorageMaintainer
    {
        private readonly IStorageProvider _storageProvider;
        private readonly IStorageItemRepository _storageItemRepository;

        private const string OFFLINE_DOCUMENTS = "OfflineDocuments";
        private const string IMAGE_CACHE = "ImageCache";

        private const string OFFLINE_FILES = "OfflineFiles";
        private const string OFFLINE_RECORD_FILES = "OfflineRecordFiles";
        private const string RECORD_FILES = "RecordFiles";

        public LocalFileStorageMaintainer(IStorageProvider storageProvider, IStorageItemRepository storageItemRepository)
        {
            _storageProvider = storageProvider;
            _storageItemRepository = storageItemRepository;
        }

        /// <summary>
        /// The last step must run after the two before it, because they fill OfflineRecordFiles and
        /// it then moves that whole folder to OfflineFiles/RecordFiles. Failures in DeleteFolder
        /// are swallowed, but an exception from any other awaited call aborts the remaining steps.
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
            await MigrateCraftyIconsToSessionResourcesAsync();
        }

        private async Task ClearDocumentCache()
        {
            await _storageItemRepository.DocumentView.ClearAsync();
        }

        private async Task ClearTemporaryFiles()
        {
            foreach (var folder in _storageItemRepository.TemporaryFolders)
                await DeleteFolder(folder);
        }

        /// <summary>
        /// Any exception from the delete is discarded, so one undeletable folder does not stop the
        /// steps after it.
        /// </summary>
        private async Task DeleteFolder(ICrossPlatformFolder folder)
        {
            try
            {
                await folder.DeleteAsync();
            }
            catch (Exception)
            {
                // Just ignore folders not safely removeable
            }
        }

        /// <summary>
        /// Two of these folders are under DataFolder. The ImageCache read by
        /// MigrateCachedProductImagesToOfflineRecordFiles is under CacheFolder and is left
        /// untouched here.
        /// </summary>
        private async Task DeleteObsoleteFolders()
        {
            await DeleteFolder(_storageProvider.PublicFolder.GetSubFolder("DocumentCache"));
            await DeleteFolder(_storageProvider.DataFolder.GetSubFolder(IMAGE_CACHE));
            await DeleteFolder(_storageProvider.DataFolder.GetSubFolder("TemporaryFiles"));
        }

        /// <summary>
        /// The CraftyIcons folder doubles as a done-marker: once it exists, this migration returns
        /// immediately on every later session. It is created before the moves so that a run
        /// interrupted midway is not repeated.
        /// </summary>
        private async Task MigrateCraftyIconsToSessionResourcesAsync()
        {
            var craftyIconResourcesFolder = _storageItemRepository.ResourcesFolder.GetSubFolder("CraftyIcons");

            if (await craftyIconResourcesFolder.ExistsAsync())
                return;

            await craftyIconResourcesFolder.EnsureExistsAsync();

            await MigrateCachedAppIconsToSessionResourcesAsync(craftyIconResourcesFolder);
            await MigrateCachedPlatformIconsToSessionResourcesAsync(craftyIconResourcesFolder);

            // The old Resources folder under offline files is removed only after both icon sets
            // have been moved.
            var offlineResourcesFolder = _storageItemRepository.OfflineFilesFolder.GetSubFolder("Resources");

            // Cleanup
            if (await offlineResourcesFolder.ExistsAsync())
            {
                await DeleteFolder(offlineResourcesFolder);
            }
        }

        /// <summary>
        /// Each file keeps its name in the inapp folder. The cache folder is deleted afterwards,
        /// together with anything still in it.
        /// </summary>
        private async Task MigrateCachedAppIconsToSessionResourcesAsync(ICrossPlatformFolder craftyIconResourcesFolder)
        {
            var appIconsFolder = craftyIconResourcesFolder.GetSubFolder("inapp");
            await appIconsFolder.EnsureExistsAsync();

            var craftyIconDepCacheFolder = _storageItemRepository.ImageCacheFolder.GetSubFolder("AppIcons");
            if (await craftyIconDepCacheFolder.ExistsAsync())
            {
                foreach (var file in await craftyIconDepCacheFolder.GetFilesAsync())
                {
                    var targetPath = appIconsFolder.GetFile(file.Name);
                    await file.MoveToAsync(targetPath);
                }
                await DeleteFolder(craftyIconDepCacheFolder);
            }
        }

        /// <summary>
        /// Files are routed by name prefix, compared case-insensitively, and the five-character
        /// prefix is dropped. For example, "type_order.png" becomes record/order.png and
        /// "VIEW_list.png" becomes view/list.png. Files with neither prefix are skipped and then
        /// lost when the cache folder is deleted.
        /// </summary>
        private async Task MigrateCachedPlatformIconsToSessionResourcesAsync(ICrossPlatformFolder craftyIconResourcesFolder)
        {
            var recordsIconsFolder = craftyIconResourcesFolder.GetSubFolder("record");
            await recordsIconsFolder.EnsureExistsAsync();

            var viewsIconsFolder = craftyIconResourcesFolder.GetSubFolder("view");
            await viewsIconsFolder.EnsureExistsAsync();

            var craftyIconDepCacheFolder = _storageItemRepository.ImageCacheFolder.GetSubFolder("PlatformIcons");
            if (await craftyIconDepCacheFolder.ExistsAsync())
            {
                foreach (var file in await craftyIconDepCacheFolder.GetFilesAsync())
                {
                    ICrossPlatformFolder destFolder;
                    if (file.Name.StartsWith("type_", StringComparison.OrdinalIgnoreCase))
                    {
                        destFolder = recordsIconsFolder;
                    }
                    else if (file.Name.StartsWith("view_", StringComparison.OrdinalIgnoreCase))
                    {
                        destFolder = viewsIconsFolder;
                    }
                    else
                    {
                        continue;
                    }

                    var targetPath = destFolder.GetFile(file.Name.Substring(5));
                    await file.MoveToAsync(targetPath);
                }
                await DeleteFolder(craftyIconDepCacheFolder);
            }
        }

        /// <summary>
        /// If OfflineRecordFiles already exists, nothing is copied, yet the old folder is still
        /// deleted, so its contents are discarded.
        /// </summary>
        private async Task MigrateOfflineDocumentsToOfflineRecordFiles()
        {
            var oldFolder = _storageProvider.PublicFolder.GetSubFolder(OFFLINE_DOCUMENTS);
            var newFolder = _storageProvider.DataFolder.GetSubFolder(OFFLINE_RECORD_FILES);

            if (await oldFolder.ExistsAsync())
            {
                if (!await newFolder.ExistsAsync())
                {
                    await MigrateOfflineDocuments(newFolder, oldFolder);
                }
                await oldFolder.DeleteAsync();
            }
        }

        /// <summary>
        /// Unlike the document migration, this always merges into OfflineRecordFiles, creating it
        /// if needed, and then deletes the source folder.
        /// </summary>
        private async Task MigrateCachedProductImagesToOfflineRecordFiles()
        {
            var oldFolder = _storageProvider.CacheFolder.GetSubFolder(IMAGE_CACHE).GetSubFolder("DataObjectImages_BSPRODUCT");
            var newFolder = _storageProvider.DataFolder.GetSubFolder(OFFLINE_RECORD_FILES);

            if (await oldFolder.ExistsAsync())
            {
                await newFolder.EnsureExistsAsync();

                await MigrateCachedProductImages(newFolder, oldFolder);

                await oldFolder.DeleteAsync();
            }
        }

        /// <summary>
        /// Runs only when the target RecordFiles folder is absent. Otherwise OfflineRecordFiles
        /// stays where it is. The OfflineFiles parent is ensured first so the destination's parent
        /// exists before the whole folder is moved.
        /// </summary>
        private async Task MigrateOfflineRecordFilesToOfflineFiles()
        {
            var oldFolder = _storageProvider.DataFolder.GetSubFolder(OFFLINE_RECORD_FILES);
            var newFolder = _storageProvider.DataFolder.GetSubFolder(OFFLINE_FILES).GetSubFolder(RECORD_FILES);

            if (await oldFolder.ExistsAsync())
            {
                if (!await newFolder.ExistsAsync())
                {
                    await _storageProvider.DataFolder.GetSubFolder(OFFLINE_FILES).EnsureExistsAsync();
                    await oldFolder.MoveToAsync(newFolder);
                }
            }
        }

        /// <summary>
        /// For each subfolder of the old folder, only its first listed file is moved, renamed "0",
        /// into DOCUMENT/&lt;subfolder name&gt;. Any other files in that subfolder remain behind
        /// and are removed when the caller deletes the old folder.
        /// </summary>
        private static async Task MigrateOfflineDocuments(ICrossPlatformFolder newFolder, ICrossPlatformFolder oldFolder)
        {
            var documentFolder = newFolder.GetSubFolder("DOCUMENT");

            var folders = await oldFolder.GetFoldersAsync();
            foreach (var folder in folders)
            {
                var targetFolder = documentFolder.GetSubFolder(folder.Name);

                var file = (await folder.GetFilesAsync()).FirstOrDefault();
                if (file != null)
                {
                    await file.MoveToAsync(targetFolder.GetFile("0"));
                }
            }
        }

        /// <summary>
        /// Returns the text before the first underscore, but only if GUID.IsValid accepts it.
        /// Otherwise it returns null. For "abc_1.jpg" the split gives ["abc", "1.jpg"], and "abc"
        /// is returned if valid. A name without an underscore is tested as a whole.
        /// </summary>
        private static string GetGuidFromFileName(string fileName)
		{
			if (fileName == null)
				return null;

			var nameParts = fileName.Split(new[] {"_"}, StringSplitOptions.None);
			if (!GUID.IsValid(nameParts.FirstOrDefault()))
				return null;

			return nameParts.FirstOrDefault();
		}

        /// <summary>
        /// Each cached image whose name starts with a valid id is moved to
        /// BSPRODUCT/&lt;id&gt;/IMAGE. If two files share an id, both target the same IMAGE file.
        /// </summary>
        private static async Task MigrateCachedProductImages(ICrossPlatformFolder newFolder, ICrossPlatformFolder oldFolder)
        {
            var productFolder = newFolder.GetSubFolder("BSPRODUCT");

            var files = await oldFolder.GetFilesAsync();
            foreach (var oldFile in files)
            {
                if (oldFile == null)
                    continue;

                // Files whose name yields no id are skipped and disappear when the caller deletes
                // the old folder.
                var fileDataObjectId = GetGuidFromFileName(oldFile.Name);
                if (fileDataObjectId == null)
                    continue;

                var imgFolder = productFolder.GetSubFolder(fileDataObjectId);
                await imgFolder.EnsureExistsAsync();

                var newFile = imgFolder.GetFile("IMAGE");
                await oldFile.MoveToAsync(newFile);
            }
        }
    }
}
