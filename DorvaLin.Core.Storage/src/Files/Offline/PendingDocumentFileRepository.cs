/*
 * Finds a document file that is stored offline and still waiting for upload. The lookup returns
 * null unless offline mode is enabled, the object is a DOCUMENT, the database has pending-upload
 * info for the file id, and the offline file exists. Otherwise it builds a PendingDocumentFile
 * from the stored extension and the file's measured size, with the document view as its storage
 * strategy.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Files.Document;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Files.Offline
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
            // A null dataObject makes the type comparison unequal, so the method returns null
            // before the object's members are read below.
            if (!_settings.OfflineEnabled.Value
                || dataObject?.ObjectTypeName != (ObjectTypeName)"DOCUMENT")
            {
                return null;
            }

            var fileInfo = await _dataObjectDatabaseHandler.GetFileInfoForPendingUpload(dataObject.ObjectTypeName, dataObject.GGUID, fileId);
            if (fileInfo == null)
            {
                return null;
            }

            var file = _offlineFileRepository.RecordFiles.GetOfflineFile(dataObject.ObjectTypeName, dataObject.GGUID, fileId);

            // A null handle and a missing file both give null.
            if (file == null || !await file.ExistsAsync())
            {
                return null;
            }

            var fileSize = await file.GetSizeAsync();

            // The extension comes from the database record, not from the offline file's name.
            return new PendingDocumentFile(dataObject, _storageItemRepository.DocumentView, fileInfo.Extension, fileSize);
        }
    }
}
