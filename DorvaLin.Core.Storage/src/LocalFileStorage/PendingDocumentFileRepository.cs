/*
 * Resolves a document file that was saved offline but not yet uploaded, so it can be shown as a
 * PendingDocumentFile. GetPendingFileAsync returns null unless offline mode is on, the object is a
 * DOCUMENT, the database holds a pending-upload entry for the file id, and the offline copy exists
 * on disk. Only then is the file size read.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.LocalFileStorage
{
    public class PendingDocumentFileRepository : IPendingDocumentFileRepository
    {
        private readonly ISettings _settings;
        private readonly IDataObjectDatabaseHandler _dataObjectDatabaseHandler;
        private readonly IStorageItemRepository _storageItemRepository;
        private readonly IOfflineFileRepository _offlineFileRepository;

        public PendingDocumentFileRepository(ISettings settings, IDataObjectDatabaseHandler dataObjectDatabaseHandler, IStorageItemRepository storageItemRepository, IOfflineFileRepository offlineFileRepository)
        {
            _settings = settings;
            _dataObjectDatabaseHandler = dataObjectDatabaseHandler;
            _storageItemRepository = storageItemRepository;
            _offlineFileRepository = offlineFileRepository;
        }

        public async Task<IDocumentFile> GetPendingFileAsync(IDataObject dataObject, string fileId)
        {
            // A null data object fails the type comparison, so the method returns here before
            // anything dereferences it.
            if (!_settings.OfflineEnabled.Value || dataObject?.ObjectTypeName != (ObjectTypeName)"DOCUMENT")
            {
                return null;
            }

            var fileInfo = await _dataObjectDatabaseHandler.GetFileInfoForPendingUpload(dataObject.ObjectTypeName, dataObject.GGUID, fileId);

            if (fileInfo == null)
            {
                return null;
            }

            var offlineRecordFile = _offlineFileRepository.RecordFiles.GetOfflineFile(dataObject.ObjectTypeName, dataObject.GGUID, fileId);
            if (offlineRecordFile == null)
            {
                return null;
            }

            if (!await offlineRecordFile.ExistsAsync())
            {
                return null;
            }

            var fileSize = await offlineRecordFile.GetSizeAsync();

            // Passes the document view store as the storage strategy, together with the extension
            // from the pending entry and the size of the offline copy.
            return new PendingDocumentFile(dataObject, _storageItemRepository.DocumentView, fileInfo.Extension, fileSize);
        }
    }
}
