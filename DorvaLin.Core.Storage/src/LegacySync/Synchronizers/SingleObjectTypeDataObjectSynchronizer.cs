/*
 * Keeps the locally stored records of one object type in line with the online backend. Synchronize
 * first snapshots the GUID and ETag of each stored record, then runs the configured time-frame
 * action, then asks the backend for fresh journal info on the snapshot. Records whose ETag changed
 * are fetched again and stored, and for DOCUMENT records of type ARCHIVE the file is downloaded
 * again. Snapshot records absent from the journal answer are removed locally, with their offline
 * files for DOCUMENT. The snapshot fields are shared by every step and by OnAccessRightError, so
 * Synchronize must set them first.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Files.Offline;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

#endregion

namespace DorvaLin.Core.Storage.LegacySync.Synchronizers
{
    internal class SingleObjectTypeDataObjectSynchronizer : DataObjectSynchronizerBase
    {
        private readonly IOfflineFileRepository _offlineFileRepository;
        private readonly ObjectTypeName _objectTypeName;
        private readonly TimeFrameAction _timeFrameAction;
        private readonly ITimeFrameSyncInfoProvider _timeFrameSyncInfoProvider;

        /// <summary>
        /// Tags of the records stored when Synchronize began; used as the reference set in the
        /// Except calls of both the time-frame step and the journal step.
        /// </summary>
        private List<DataObjectTag> _storedDataObjects;

        /// <summary>
        /// GUID and ETag pairs taken from the same read as _storedDataObjects, later joined with
        /// the backend's fresh journal info to spot changed records.
        /// </summary>
        private JournalInfoList _storedJournalInfos;

        private readonly TimeFrame _timeFrame;


        public SingleObjectTypeDataObjectSynchronizer(
            ObjectTypeName objectTypeName,
            TimeFrame timeFrame,
            ITimeFrameSyncInfoProvider timeFrameSyncInfoProvider,
            TimeFrameAction timeFrameAction,
            IOnlineBackend onlineBackend,
            IDataObjectDatabaseHandler databaseHandler,
            IOfflineFileRepository offlineFileRepository)
            : base(onlineBackend, databaseHandler)
        {
            _objectTypeName = objectTypeName;
            _timeFrame = timeFrame;
            _timeFrameSyncInfoProvider = timeFrameSyncInfoProvider;
            _timeFrameAction = timeFrameAction;
            _offlineFileRepository = offlineFileRepository;
        }

        protected override async Task Synchronize()
        {
            // Read with no query, so the snapshot is not narrowed by the team filter used for the
            // time-frame subset.
            var currentDataObjects = await DatabaseHandler.GetDataObjectList(_objectTypeName, null, null, false);

            _storedJournalInfos = new JournalInfoList
            {
                Objects = currentDataObjects.Objects
                    .Select(data => new JournalInfo(data.GGUID, data.ETag))
            };

            _storedDataObjects = _storedJournalInfos.Objects
                .Select(journalInfo => new DataObjectTag(_objectTypeName, journalInfo.GUID)).ToList();

            // The snapshot is taken before the time-frame step. Records saved by that step are not
            // journal-checked in this run, and records it removed are still in the snapshot and
            // get checked.
            await DoTimeFrameAction();

            await SyncStoredDataObjects();
        }

        protected override async Task OnAccessRightError()
        {
            // On an access-right error every snapshotted record of this type is removed from the
            // local store.
            await DatabaseHandler.RemoveDataObjects(_storedDataObjects);
        }

        protected override Task OnNotAccessRightBackendException(BackendException exception)
        {
            // Backend errors other than access-right ones are passed on to the caller unchanged.
            throw exception;
        }

        private async Task DoTimeFrameAction()
        {
            // Any action value other than Synchronize or Clear leaves the time-frame subset as it
            // is.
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

        private async Task SynchronizeTimeFrame()
        {
            var offlineObjects = (await LoadOfflineTimeFrameDataObjects()).ToList();
            var onlineObjects = (await _timeFrameSyncInfoProvider.GetTimeFrameDataObjects(_objectTypeName,
                    _timeFrame.Start, _timeFrame.End, OnlineBackend))
                ?.ToList();
            // If the provider returns null, nothing is removed or saved for the time frame.
            if (onlineObjects != null)
            {
                // save all new data objects
                var onlyOnlineElements = onlineObjects.Except(_storedDataObjects).ToList();
                var onlyOfflineElements = offlineObjects.Except(onlineObjects).ToList();
                await RemoveFromTimeFrame(onlyOfflineElements);
                await SaveNewRecordsInTimeFrame(onlyOnlineElements);
            }
        }

        private async Task<IEnumerable<DataObjectTag>> LoadOfflineTimeFrameDataObjects()
        {
            // The time-frame subset is the stored records matching these two system filter
            // entries.
            var teamFilter = TeamFilter.CreateWithEntries(_objectTypeName, new List<TeamFilterEntry>
            {
                TeamFilterEntry.CreateSystemEntry(TeamFilterSystemEntry.SystemOnlyPersonalData),
                TeamFilterEntry.CreateSystemEntry(TeamFilterSystemEntry.SystemOnlyMissingAccessRight)
            });

            var query = new Query {TeamFilter = teamFilter};
            var currentDataObjects = await DatabaseHandler.GetDataObjectList(_objectTypeName, query, null, false);
            // Favorites are left out, so they are never removed by the time-frame step or by
            // ClearTimeFrame.
            var currentDataObjectTags = currentDataObjects.Objects
                .Where(dataObject => dataObject.IsFavorite == false).Select(dataObject =>
                    new DataObjectTag(dataObject.ObjectTypeName, dataObject.GGUID));
            return currentDataObjectTags;
        }

        private async Task RemoveFromTimeFrame(IEnumerable<DataObjectTag> dataObjects)
        {
            await DatabaseHandler.RemoveDataObjects(dataObjects);
        }

        private async Task SaveNewRecordsInTimeFrame(List<DataObjectTag> objectToLoad)
        {
            if (objectToLoad.Any())
            {
                var guidsToLoad = objectToLoad.Select(data => data.GGUID);
                var results = await OnlineBackend.GetMultipleDataObjects(_objectTypeName, guidsToLoad);
                // The store update is started and not awaited, so this method returns before the
                // new records may be written.
                DatabaseHandler.UpdateDataObjectList(results).Forget();
            }
        }

        private async Task ClearTimeFrame()
        {
            // Clearing removes the same non-favorite, filtered subset that SynchronizeTimeFrame
            // compares with the online list.
            var currentDataObjectTags = await LoadOfflineTimeFrameDataObjects();
            var tags = currentDataObjectTags.ToList();
            await DatabaseHandler.RemoveDataObjects(tags);
        }

        private async Task SyncStoredDataObjects()
        {
            // With an empty snapshot no journal request is made; only the skip is logged.
            if (!_storedDataObjects.Any())
            {
                Logger.Info("skipped {0}", _objectTypeName);
                return;
            }

            var freshJournalInfos = await OnlineBackend.GetJournalInfo(_objectTypeName,
                _storedDataObjects.Select(data => data.GGUID));
            var allDataObjectTags = freshJournalInfos.Objects
                .Select(journalInfo => new DataObjectTag(_objectTypeName, journalInfo.GUID))
                .ToList();

            // Example: stored A(e1), B(e2); fresh A(e1), B(e3): only B counts as changed.
            List<DataObjectTag> changedDataObjectTags = CalculateChangedDataObjectGuids(freshJournalInfos);

            // Any snapshot record the backend did not return journal info for is treated as
            // deleted or removed and dropped locally.
            var deletedOrRemovedDataObjects = _storedDataObjects.Except(allDataObjectTags).ToList();

            await UpdateChangedDataObjects(changedDataObjectTags);
            await DeletedRemovedDataObjects(deletedOrRemovedDataObjects);

            Logger.Info("synced {0} updated: {1} removed: {2}", _objectTypeName, changedDataObjectTags.Count,
                deletedOrRemovedDataObjects.Count);
        }

        /// <summary>
        /// The inner join keeps only GUIDs present in both lists, so records missing online are
        /// handled by the Except in SyncStoredDataObjects instead.
        /// </summary>
        private List<DataObjectTag> CalculateChangedDataObjectGuids(JournalInfoList freshJournalInfos)
        {
            return _storedJournalInfos.Objects
                .Join(
                    freshJournalInfos.Objects,
                    storedJournalInfo => storedJournalInfo.GUID,
                    updatedJournalInfo => updatedJournalInfo.GUID,
                    (storedJournalInfo, updatedJournalInfo) => new {storedJournalInfo, updatedJournalInfo})
                .Where(
                    a => !a.storedJournalInfo.ETag.Equals(a.updatedJournalInfo.ETag))
                .Select(a => new DataObjectTag(_objectTypeName, a.storedJournalInfo.GUID))
                .ToList();
        }

        private async Task UpdateChangedDataObjects(List<DataObjectTag> tags)
        {
            if (tags.Any())
            {
                var guidsToUpdate = tags.Select(tag => tag.GGUID).ToList();
                var results = await OnlineBackend.GetMultipleDataObjects(_objectTypeName, guidsToUpdate);
                // Awaited, so the GetDataObject reads in UpdateFiles see the updated stored record.
                await DatabaseHandler.UpdateDataObjectList(results);

                // Only the DOCUMENT type carries files that must follow a record update.
                if (_objectTypeName.Equals(new ObjectTypeName("DOCUMENT")))
                {
                    await UpdateFiles(guidsToUpdate);
                }
            }
        }

        private async Task UpdateFiles(List<GUID> guidsToUpdate)
        {
            foreach (var guid in guidsToUpdate)
            {
                var dataObject = await DatabaseHandler.GetDataObject(guid, _objectTypeName, false);
                // Only records whose TYPE field equals ARCHIVE, ignoring case, get their file
                // downloaded; all others are skipped.
                if (!string.Equals(dataObject.GetField<string>("TYPE"), "ARCHIVE",
                    StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // The offline file location is looked up by type, GUID and the key "0", and the
                // download writes into it.
                var file = _offlineFileRepository.RecordFiles.GetOfflineFile(_objectTypeName, guid, "0");
                await OnlineBackend.DownloadDocument((GUID) dataObject.GGUID, file);
            }
        }

        private async Task DeletedRemovedDataObjects(List<DataObjectTag> tags)
        {
            if (tags.Any())
            {
                // Records are removed from the store before their offline files.
                await DatabaseHandler.RemoveDataObjects(tags);
                // Every tag here was built with _objectTypeName, so this keeps either all tags or
                // none.
                var objectsToDelete = tags.Where(tag => tag.ObjectTypeName == "DOCUMENT").ToList();
                if (objectsToDelete.Any())
                    await RemoveFilesFor(objectsToDelete);
            }
        }

        private async Task RemoveFilesFor(IEnumerable<DataObjectTag> tags)
        {
            foreach (var tag in tags)
            {
                // Files are removed one record at a time, each awaited before the next.
                await _offlineFileRepository.RecordFiles.RemoveOfflineFilesAsync(tag.ObjectTypeName, tag.GGUID);
            }
        }
    }
}
