/*
 * Uploads files that the database records as pending uploads, then tidies local state. Sync
 * handles the entries one at a time: it loads the owning record from the server and uploads the
 * offline copy using that record's ETag. On success it removes the pending entry and, unless the
 * record is a favorite, the offline files as well. A NoConnectionException is rethrown and ends
 * the whole run. Other failures are logged, and the loop moves on to the next file.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using LorleRix.Backend.Exceptions;
using DorvaLin.Core.Storage.Common.Sync;

namespace DorvaLin.Core.Storage.LocalFileStorage
{
    public class PendingFileSynchronizationProcess : IPendingFileSynchronizationProcess, ISynchronizationProcess
    {
        private readonly IOnlineBackend _onlineBackend;
        private readonly IDataObjectDatabaseHandler _databaseHandler;
        private readonly ISyncDatabaseHandler _syncDatabaseHandler;
        private readonly IOfflineFileRepository _offlineFileRepository;
        private readonly IAvailabilitySet _availabilitySet;

        private static readonly ILogger Logger = LogManager.Get<PendingFileSynchronizationProcess>();

        public PendingFileSynchronizationProcess(IOnlineBackend onlineBackend, IDataObjectDatabaseHandler databaseHandler, ISyncDatabaseHandler syncDatabaseHandler, IOfflineFileRepository offlineFileRepository, IAvailabilitySet availabilitySet)
        {
            _onlineBackend = onlineBackend;
            _databaseHandler = databaseHandler;
            _syncDatabaseHandler = syncDatabaseHandler;
            _offlineFileRepository = offlineFileRepository;
            _availabilitySet = availabilitySet;
        }

        /// <summary>
        /// Returns true if at least one upload succeeded. Returns false when there are no pending
        /// entries or every file failed or was skipped.
        /// </summary>
        public async Task<bool> Sync(SyncType syncType = SyncType.Full, CancellationToken? cancellationToken = null)
        {
            var didUploadFiles = false;

            var fileInfoList = (await _databaseHandler.GetFileInfoListForPendingUploads()).ToList();

            if (!fileInfoList.Any())
            {
                return false;
            }

            Logger.Info($"Starting file uploading for '{fileInfoList.Count}' files.");

            foreach (var file in fileInfoList)
            {
                var dataObject = await GetDataObjectForFile(file);

                if (dataObject != null)
                {
                    if (await TryUploadFileToServer(file, dataObject))
                    {
                        didUploadFiles = true;
                        await RemoveFileFromLocalFileStorage(file.ObjectTypeName, file.Gguid, dataObject.IsFavorite);
                        Logger.Info($"The upload of {file.FileName} ({file.Gguid}, {file.ObjectTypeName}) was successful");
                    }
                }
            }

            return didUploadFiles;
        }

        /// <summary>
        /// Returns null on any failure except a lost connection, which is rethrown. When the record
        /// is not found on the server, local entries and files are removed only if no pending data
        /// object change has the same GUID. Files of locally changed records are kept for a later
        /// run. This removal does not check whether the record is a favorite.
        /// </summary>
        private async Task<IDataObject> GetDataObjectForFile(OpenSync.Database.Model.OpenSyncFileInfo file)
        {
            IDataObject dataObject = null;

            try
            {
                dataObject = await _onlineBackend.GetDataObject(file.ObjectTypeName,
                    file.Gguid,
                    false,
                    false,
                    _availabilitySet.FavoriteHandlingOnServerAvailable);
            }
            catch (NoConnectionException)
            {
                throw;
            }
            catch (NotFoundException ex)
            {
                Logger.Warn($"The data object {file.ObjectTypeName},{file.Gguid} for the file with index {file.Id} couldn't be found.",ex);

                // The match compares GUIDs only, not object types.
                var changesForObject = (await _syncDatabaseHandler.GetChangesForSync()).OfType<SyncDataObjectChange>().ToList();
                if (!changesForObject.Any(change => change.ChangeDelta.Guid.Equals(file.Gguid)))
                {
                    await RemoveFileFromLocalFileStorage(file.ObjectTypeName, file.Gguid);
                    Logger.Warn($"The local files for this data object have been removed as the parent is unchanged locally!");
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error($"The data object {file.ObjectTypeName},{file.Gguid} for the file with index {file.Id} couldn't be loaded because of an unexpected error", ex);
            }

            return dataObject;
        }

        /// <summary>
        /// Sends the ETag of the freshly loaded record with the upload. Any failure except a lost
        /// connection is logged and reported as false, and the pending entry stays for the next
        /// run.
        /// </summary>
        private async Task<bool> TryUploadFileToServer(OpenSync.Database.Model.OpenSyncFileInfo fileInfo, IDataObject dataObject)
        {
            try
            {
                var offlineFile = _offlineFileRepository.RecordFiles.GetOfflineFile(fileInfo.ObjectTypeName, fileInfo.Gguid, fileInfo.Id);

                await _onlineBackend.UpdateFile(fileInfo.ObjectTypeName, fileInfo.Gguid, dataObject.ETag, offlineFile, fileInfo.Extension);
            }
            catch (NoConnectionException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Error($"The file for the record {fileInfo.ObjectTypeName},{fileInfo.Gguid} with index {fileInfo.Id} couldn't be uploaded", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// For favorites, only the pending database entry is removed and the offline copy stays on
        /// disk. For other records, the whole offline record folder is also deleted, which removes
        /// every file of that record, not only the uploaded one.
        /// </summary>
        private async Task RemoveFileFromLocalFileStorage(ObjectTypeName objectTypeName, GUID guid, bool isFavorite = false)
        {
            if (isFavorite)
            {
                await _databaseHandler.RemoveFileInfo(objectTypeName, guid);
            }
            else
            {
                await _databaseHandler.RemoveFileInfo(objectTypeName, guid);
                await _offlineFileRepository.RecordFiles.RemoveOfflineFilesAsync(objectTypeName, guid);
            }
        }
    }
}
