/*
 * Maps a record, identified by object type and GUID, to a folder under OfflineFiles/RecordFiles,
 * and maps a file id to a file inside that folder. The RecordFiles folder is looked up from the
 * storage item repository on every access, so it follows whatever offline folder that repository
 * currently reports. Storing copies the source file, which stays in place. Removing a record
 * deletes its folder, while removing all empties RecordFiles but keeps the folder itself.
 */
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.LocalFileStorage
{
    /// <summary>
    /// Offline data for record files are stored here: GetSessionDataFolder()/OfflineFiles/RecordFiles/{ObjectType}/{Gguid}/{FileId}
    /// </summary>
    public class OfflineRecordFileRepository : IOfflineRecordFileRepository
    {
        private const string RECORD_FILES = "RecordFiles";
        private readonly IStorageItemRepository _storageItemRepository;

        private ICrossPlatformFolder _recordFilesFolder
        {
            get { return _storageItemRepository.OfflineFilesFolder.GetSubFolder(RECORD_FILES); }
        }

        public OfflineRecordFileRepository(IStorageItemRepository storageItemRepository)
        {
            _storageItemRepository = storageItemRepository;
        }

        /// <summary>
        /// Only builds a path, and the file may not exist; the pending document lookup checks this
        /// with ExistsAsync.
        /// </summary>
        public ICrossPlatformFile GetOfflineFile(ObjectTypeName objectTypeName, GUID gguid, string fileId)
        {
            var folder = GetOfflineRecordFolder(objectTypeName, gguid);

            return folder.GetFile(fileId);
        }

        public async Task StoreOfflineFileAsync(ObjectTypeName objectTypeName, GUID gguid, string fileId, ICrossPlatformFile file)
        {
            var offlineFile = GetOfflineFile(objectTypeName, gguid, fileId);

            await file.CopyToAsync(offlineFile);
        }

        public async Task RemoveOfflineFilesAsync(ObjectTypeName objectTypeName, GUID gguid)
        {
            await GetOfflineRecordFolder(objectTypeName, gguid).DeleteAsync();
        }

        public async Task RemoveAllOfflineFilesAsync()
        {
            await _recordFilesFolder.DeleteContentsAsync();
        }

        private ICrossPlatformFolder GetOfflineRecordFolder(ObjectTypeName objectTypeName, GUID gguid)
        {
            ICrossPlatformFolder recordFilesFolder = _recordFilesFolder;

            return recordFilesFolder.GetSubFolder((string)objectTypeName, (string)gguid);
        }
    }
}
