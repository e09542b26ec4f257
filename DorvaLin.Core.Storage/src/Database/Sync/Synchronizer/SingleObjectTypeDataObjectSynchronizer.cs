/*
 * Brings the locally stored records of one object type in line with the online backend.
 * Synchronize first snapshots each stored record's GUID and ETag into two shared fields, then runs
 * the configured time frame step, then checks that snapshot against the backend journal. Records
 * whose ETag changed are fetched again, and archive documents among them also get their file
 * downloaded again. Records the journal no longer returns are removed, along with their files for
 * documents. On an access right error the snapshotted records are removed; every other backend
 * exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Storage.LocalFileStorage;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    internal class SingleObjectTypeDataObjectSynchronizer : DataObjectSynchronizerBase
    {
        /// <summary>
        /// Object type handled by every query, fetch and removal in this class.
        /// </summary>
        private readonly ObjectTypeName _objectTypeName;
        /// <summary>
        /// Start and end handed to the time frame provider; only read when the action is
        /// Synchronize.
        /// </summary>
        private readonly TimeFrame _timeFrame;
        private readonly ITimeFrameSyncInfoProvider _timeFrameSyncInfoProvider;
        private readonly TimeFrameAction _timeFrameAction;
        private readonly IOfflineFileRepository _offlineFileRepository;

        /// <summary>
        /// Snapshot set in Synchronize before the time frame step, so records added or removed by
        /// that step are still judged against this earlier list.
        /// </summary>
        private List<DataObjectTag> _storedDataObjects;
        /// <summary>
        /// Same snapshot as GUID and ETag pairs, used to detect changed records.
        /// </summary>
        private JournalInfoList _storedJournalInfos;

        public SingleObjectTypeDataObjectSynchronizer(ObjectTypeName objectTypeName, TimeFrame timeFrame, ITimeFrameSyncInfoProvider timeFrameSyncInfoProvider, TimeFrameAction timeFrameAction, IOnlineBackend onlineBackend, DorvaLin.Core.Storage.Common.DatabaseHandler.IDataObjectDatabaseHandler databaseHandler, IOfflineFileRepository offlineFileRepository) : base(onlineBackend, databaseHandler)
        {
            _objectTypeName = objectTypeName;
            _timeFrame = timeFrame;
            _timeFrameSyncInfoProvider = timeFrameSyncInfoProvider;
            _timeFrameAction = timeFrameAction;
            _offlineFileRepository = offlineFileRepository;
        }

        protected override async Task Synchronize()
        {
            DataObjectList dataObjectList = await DatabaseHandler.GetDataObjectList(_objectTypeName);
            _storedJournalInfos = new JournalInfoList {Objects = dataObjectList.Objects.Select(data => new JournalInfo(data.GGUID, data.ETag))};
            _storedDataObjects = _storedJournalInfos.Objects.Select(journalInfo => new DataObjectTag(_objectTypeName, journalInfo.GUID)).ToList();
            await DoTimeFrameAction();
            await SyncStoredDataObjects();
        }

        /// <summary>
        /// Uses the snapshot from Synchronize, so every record of this type stored at sync start is
        /// removed locally.
        /// </summary>
        protected override async Task OnAccessRightError()
        {
            await DatabaseHandler.RemoveDataObjects(_storedDataObjects);
        }

        /// <summary>
        /// Rethrows, so backend errors other than access right ones reach the caller.
        /// </summary>
        protected override Task OnNotAccessRightBackendException(BackendException exception)
        {
            throw exception;
        }

        private async Task DoTimeFrameAction()
        {
            // Action values other than Synchronize and Clear leave the time frame untouched.
            switch (_timeFrameAction)
            {
                case TimeFrameAction.Synchronize:
                    await SynchronizeTimeFrame();
                    break;
                case TimeFrameAction.Clear:
                    await ClearTimeFrame();
                    break;
            }            
        }

        /// <summary>
        /// Example: stored time frame records {A, B}, all stored {A, B, D}, provider returns {B,
        /// C}; A is removed and C is fetched and saved.
        /// </summary>
        private async Task SynchronizeTimeFrame()
        {
            List<DataObjectTag> storedTimeFrameDataObjects = (await LoadOfflineTimeFrameDataObjects()).ToList();
            List<DataObjectTag> timeFrameDataObjects = (await _timeFrameSyncInfoProvider.GetTimeFrameDataObjects(_objectTypeName, _timeFrame.Start, _timeFrame.End, OnlineBackend))?.ToList();
            // A null provider result means no time frame information, so nothing is removed or
            // added.
            if (timeFrameDataObjects == null)
                return;

            // Compared against all stored records of the type, not just the time frame ones, so a
            // record already stored is not fetched again here.
            List<DataObjectTag>  newInTimeFrame = timeFrameDataObjects.Except(_storedDataObjects).ToList();
            List<DataObjectTag> removedInTimeFrame = storedTimeFrameDataObjects.Except(timeFrameDataObjects).ToList();

            // Removal runs before saving, so a record cannot be fetched and then dropped in the
            // same pass.
            await RemoveFromTimeFrame(removedInTimeFrame);
            await SaveNewRecordsInTimeFrame(newInTimeFrame);
        }

        /// <summary>
        /// Reads stored records matched by the AllTeams and NoTeam system entries and leaves out
        /// favorites, so favorites are never removed by the time frame removal or Clear.
        /// </summary>
        private async Task<IEnumerable<DataObjectTag>> LoadOfflineTimeFrameDataObjects()
        {
            TeamFilter teamFilter = TeamFilter.CreateWithEntries(_objectTypeName, new[] {TeamFilterEntry.CreateSystemEntry(TeamFilterSystemEntry.AllTeams), TeamFilterEntry.CreateSystemEntry(TeamFilterSystemEntry.NoTeam)});
            DataObjectList storedTimeFrameObjects = await DatabaseHandler.GetDataObjectList(_objectTypeName, teamFilter: teamFilter);
            return storedTimeFrameObjects.Objects.Where(dataObject => !dataObject.IsFavorite)
                .Select(dataObject => new DataObjectTag(dataObject.ObjectTypeName, dataObject.GGUID));
        }

        private async Task RemoveFromTimeFrame(IEnumerable<DataObjectTag> dataObjects)
        {
            await DatabaseHandler.RemoveDataObjects(dataObjects);
        }

        private async Task SaveNewRecordsInTimeFrame(List<DataObjectTag> objectToLoad)
        {
            // With no new records, the backend is not called.
            if (objectToLoad.Any())
            {
                IEnumerable<GUID> guids = objectToLoad.Select(data => data.GGUID);
                DataObjectList newDataObjects = await OnlineBackend.GetMultipleDataObjects(_objectTypeName, guids);
                DatabaseHandler.UpdateDataObjectList(newDataObjects).Forget();
            }
        }

        private async Task ClearTimeFrame()
        {
            List<DataObjectTag> timeFrameDataObjects = (await LoadOfflineTimeFrameDataObjects()).ToList();
            await DatabaseHandler.RemoveDataObjects(timeFrameDataObjects);
        }

        /// <summary>
        /// Skips the journal call when nothing of this type is stored, logging the skip.
        /// </summary>
        private async Task SyncStoredDataObjects()
        {
            if (!_storedDataObjects.Any())
            {
                Logger.Info("skipped {0}", _objectTypeName);
                return;
            }
            JournalInfoList journalInfoList = await OnlineBackend.GetJournalInfo(_objectTypeName, _storedDataObjects.Select(data => data.GGUID));
            List<DataObjectTag> notDeletedDataObjects = journalInfoList.Objects.Select(journalInfo => new DataObjectTag(_objectTypeName, journalInfo.GUID)).ToList();
            List<DataObjectTag> guidsToUpdate = CalculateChangedDataObjectGuids(journalInfoList);
            // Example: stored {A, B, C}, journal returns {A, C}; B is deleted. Relies on
            // DataObjectTag equality.
            List<DataObjectTag> guidsToDelete = _storedDataObjects.Except(notDeletedDataObjects).ToList();
            // Updates run before deletions; the two lists cannot overlap, because updates only
            // come from GUIDs the journal returned.
            await UpdateChangedDataObjects(guidsToUpdate);
            await DeletedRemovedDataObjects(guidsToDelete);
            Logger.Info("synced {0} updated: {1} removed: {2}", _objectTypeName, guidsToUpdate.Count, guidsToDelete.Count);
        }

        /// <summary>
        /// Joins stored and fresh entries on GUID and keeps those whose ETag differs. Example:
        /// stored {A:e1, B:e2}, fresh {A:e1, B:e3} gives [B]. GUIDs missing from the fresh list
        /// drop out of the join and are handled as deletions instead.
        /// </summary>
        private List<DataObjectTag> CalculateChangedDataObjectGuids(JournalInfoList freshJournalInfos)
        {
            return (from storedJournalInfo in _storedJournalInfos.Objects 
                    join updatedJournalInfo in freshJournalInfos.Objects on storedJournalInfo.GUID equals updatedJournalInfo.GUID 
                    select new {storedJournalInfo, updatedJournalInfo} 
                    into a where !a.storedJournalInfo.ETag.Equals(a.updatedJournalInfo.ETag) 
                    select new DataObjectTag(_objectTypeName, a.storedJournalInfo.GUID)).ToList();
        }

        private async Task UpdateChangedDataObjects(List<DataObjectTag> tags)
        {
            if (tags.Any())
            {
                List<GUID> guidsToUpdate = tags.Select(tag => tag.GGUID).ToList();
                DataObjectList dataObjectList = await OnlineBackend.GetMultipleDataObjects(_objectTypeName, guidsToUpdate);
                // Awaited, so the GetDataObject reads in UpdateFiles see the updated stored
                // record.
                await DatabaseHandler.UpdateDataObjectList(dataObjectList);

                // Only documents carry files, so other object types stop after the record update.
                if (_objectTypeName.Equals((ObjectTypeName)"DOCUMENT"))
                {
                    await UpdateFiles(guidsToUpdate);
                }
            }
        }

        private async Task UpdateFiles(List<GUID> guidsToUpdate)
        {
            foreach (GUID guid in guidsToUpdate)
            {
                DataObject documentObject = await DatabaseHandler.GetDataObject(guid, _objectTypeName, false);
                // Only documents whose TYPE field is ARCHIVE have their file downloaded; all
                // others are skipped.
                if (documentObject.GetField<string>((FieldName)"TYPE") != "ARCHIVE")
                    continue;

                VelreRa.Storage.ICrossPlatformFile offlineFile = _offlineFileRepository.RecordFiles.GetOfflineFile(_objectTypeName, guid, "0");
                await OnlineBackend.DownloadDocument(documentObject.GGUID, offlineFile);
            }
        }

        private async Task DeletedRemovedDataObjects(List<DataObjectTag> tags)
        {
            if (!tags.Any())
                return;

            await DatabaseHandler.RemoveDataObjects(tags);

            // Every tag here carries _objectTypeName, so this keeps either all tags or none.
            List<DataObjectTag> documents = tags.Where(tag => (string)tag.ObjectTypeName == "DOCUMENT").ToList();
            if (documents.Any())
            {
                await RemoveFilesFor(documents);
            }
        }

        /// <summary>
        /// Removes files one tag at a time, each awaited before the next.
        /// </summary>
        private async Task RemoveFilesFor(IEnumerable<DataObjectTag> tags)
        {
            foreach (DataObjectTag tag in tags)
            {
                await _offlineFileRepository.RecordFiles.RemoveOfflineFilesAsync(tag.ObjectTypeName, tag.GGUID);
            }
        }
    }
}
