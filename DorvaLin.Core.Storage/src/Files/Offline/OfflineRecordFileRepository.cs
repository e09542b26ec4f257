/*
 * Stores and removes each record's files under a "RecordFiles" subfolder of the storage
 * repository's offline files folder. A record's files live in a subfolder addressed by its object
 * type name and GUID, and the file id names the file inside it. Storing copies the given file to
 * that location. Removing a record deletes its folder, while clearing everything deletes only the
 * contents of "RecordFiles".
 */
using VelreRa.Storage;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Files.Offline
{
    public class OfflineRecordFileRepository : IOfflineRecordFileRepository
    {
        private const string RECORD_FILES = "RecordFiles";

        /// <summary>
        /// This is re-evaluated on every access, so each call asks the storage repository for the
        /// offline files folder again.
        /// </summary>
        private ICrossPlatformFolder _recordFilesFolder =>
            _storageItemRepository.OfflineFilesFolder.GetSubFolder(RECORD_FILES);

        private readonly IStorageItemRepository _storageItemRepository;

        public OfflineRecordFileRepository(IStorageItemRepository storageItemRepository)
        {
            _storageItemRepository = storageItemRepository;
        }

        public ICrossPlatformFile GetOfflineFile(ObjectTypeName objectTypeName, GUID gguid, string fileId) =>
            GetOfflineRecordFolder(objectTypeName, gguid).GetFile(fileId);

        public async Task StoreOfflineFileAsync(ObjectTypeName objectTypeName, GUID gguid, string fileId, ICrossPlatformFile file)
        {
            var storeFile = GetOfflineFile(objectTypeName, gguid, fileId);
            await file.CopyToAsync(storeFile);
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
            // Both values are cast to strings to address the subfolder, so one type and GUID
            // always map to the same folder.
            return _recordFilesFolder.GetSubFolder((string)objectTypeName, (string)gguid);
        }
    }
}
