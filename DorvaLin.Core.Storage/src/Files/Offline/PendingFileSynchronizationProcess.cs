/*
 * Uploads files that were stored locally while offline to the server. Sync reads the pending
 * entries from the local database and handles each one in turn. It fetches the owning data object
 * online, uploads the file against that object's ETag, then removes the pending entry and, unless
 * the record is a favorite, the offline copy. A NoConnectionException from the fetch or the upload
 * is rethrown and ends the whole run. Other failures are logged and leave the entry pending for a
 * later run. Sync returns true when at least one file was uploaded.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.Files.Offline
{
    /// <summary>
    ///     Synchronizes all files located in the pending folder to the server
    /// </summary>
    public class PendingFileSynchronizationProcess : IPendingFileSynchronizationProcess
    {
        private static readonly ILogger Logger = LogManager.Get<PendingFileSynchronizationProcess>();
        
        private readonly IDataObjectDatabaseHandler _databaseHandler;

        private readonly IOnlineBackend _onlineBackend;

        private readonly IOfflineFileRepository _offlineFileRepository;
        private readonly ISyncDatabaseHandler  _syncDatabaseHandler;
        private readonly IAvailabilitySet _availabilitySet;

        public PendingFileSynchronizationProcess(IOnlineBackend onlineBackend, IDataObjectDatabaseHandler databaseHandler,
            ISyncDatabaseHandler syncDatabaseHandler, IOfflineFileRepository offlineFileRepository,
            IAvailabilitySet availabilitySet)
        {
            _onlineBackend = onlineBackend;
            _databaseHandler = databaseHandler;
            _syncDatabaseHandler = syncDatabaseHandler;
            _offlineFileRepository = offlineFileRepository;
            _availabilitySet = availabilitySet;
        }

        public async Task<bool> Sync(SyncType syncType = SyncType.FileStorage | SyncType.Database,
            CancellationToken? cancellationToken = default(CancellationToken?))
        {
            var fileInfoListAllPending = (await _databaseHandler.GetFileInfoListForPendingUploads()).ToList();

            var atLeastOneFileSync = false;

            // An empty list returns false without logging anything.
            if (!fileInfoListAllPending.Any())
                return false;
            
            Logger.Info($"Starting file uploading for '{fileInfoListAllPending.Count}' files.");
            foreach (var fileInfo in fileInfoListAllPending)
            {
                var currentDataObject = await GetDataObjectForFile(fileInfo);

                // Null means the object could not be loaded. The entry is skipped here;
                // GetDataObjectForFile may already have removed its files.
                if (currentDataObject == null)
                    continue;

                var wasUploadSuccessful = await TryUploadFileToServer(fileInfo, currentDataObject);

                if (!wasUploadSuccessful)
                    continue;

                atLeastOneFileSync = true;
                // Runs only after a successful upload. Favorites keep their offline copy because
                // their flag is passed through.
                await RemoveFileFromLocalFileStorage(fileInfo.ObjectTypeName, fileInfo.Gguid,
                    currentDataObject.IsFavorite);
                Logger.Info($"The upload of {fileInfo.FileName} ({fileInfo.Gguid}, {fileInfo.ObjectTypeName}) was successful");
            }

            return atLeastOneFileSync;
        }

        private async Task<IDataObject> GetDataObjectForFile(OpenSyncFileInfo file)
        {
            try
            {
                // The favorite flag is requested only when the server supports favorite handling;
                // it later decides whether the local copy is kept.
                return await _onlineBackend.GetDataObject(file.ObjectTypeName, file.Gguid,
                            includeIsFavorite: _availabilitySet.FavoriteHandlingOnServerAvailable);
            }
            catch (NoConnectionException)
            {
                // Rethrown so Sync stops instead of logging every remaining file as a separate
                // failure.
                throw;
            }
            catch (NotFoundException exception)
            {
                Logger.Warn(
                    $"The data object {file.ObjectTypeName},{file.Gguid} for the file with index {file.Id} couldn't be found.",
                    exception);

                // Looks for a queued local data object change with the same GUID. If one exists,
                // the file entry is kept and null is returned.
                var deletedRecordWithParentForInfinityLoop = (await _syncDatabaseHandler.GetChangesForSync()).ToList()
                    .OfType<SyncDataObjectChange>()
                    .Any(change => change.ChangeDelta.Guid.Equals(file.Gguid));

                if (deletedRecordWithParentForInfinityLoop)
                    return null;
                // No local change references the record, so both its pending entry and its offline
                // files are deleted. isFavorite defaults to false here.
                await RemoveFileFromLocalFileStorage(file.ObjectTypeName, file.Gguid);
                Logger.Warn("The local files for this data object have been removed as the parent is unchanged locally!");
            }
            catch (Exception exception)
            {
                // Unexpected errors are only logged; the entry stays pending and is retried on the
                // next Sync.
                Logger.Error(
                    $"The data object {file.ObjectTypeName},{file.Gguid} for the file with index {file.Id} couldn't be loaded because of an unexpected error",
                    exception);
            }

            return null;
        }

        private async Task<bool> TryUploadFileToServer(OpenSyncFileInfo fileInfo, IDataObject dataObject)
        {
            try
            {
                // The offline file is found by object type, GUID and the file's index, so several
                // files of one record are kept apart.
                var fileToUpload = _offlineFileRepository.RecordFiles.GetOfflineFile(fileInfo.ObjectTypeName,
                    fileInfo.Gguid, fileInfo.Id);

                // Uses the ETag of the object just fetched, so the upload targets the server's
                // current version of the record.
                await _onlineBackend.UpdateFile(fileInfo.ObjectTypeName, fileInfo.Gguid,
                    dataObject.ETag, fileToUpload, fileInfo.Extension);
            }
            catch (NoConnectionException)
            {
                throw;
            }
            catch (Exception exception)
            {
                Logger.Error(
                    "The file for the record " + fileInfo.ObjectTypeName + "," + fileInfo.Gguid + " with index " +
                    fileInfo.Id + " couldn't be uploaded", exception);
                // Returning false leaves the pending entry and offline file untouched for a retry.
                return false;
            }
            return true;
        }

        private async Task RemoveFileFromLocalFileStorage(ObjectTypeName objectTypeName, GUID guid,
            bool isFavorite = false)
        {
            // The pending entry is always removed; the offline files are removed only for
            // non-favorites.
            await _databaseHandler.RemoveFileInfo(objectTypeName, guid);
            if (!isFavorite)
                await _offlineFileRepository.RecordFiles.RemoveOfflineFilesAsync(objectTypeName, guid);
        }
    }
}
