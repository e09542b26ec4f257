using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using DorvaLin.Core.Storage.Common.Calculators;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
    public sealed partial class DataObjectDatabaseHandler : OpenSyncDatabaseHandlerBase, IDataObjectDatabaseHandler
    {
        public async Task RemoveFileInfo(ObjectTypeName objectTypeName, GUID gguid)
        {
            _logger.Info($"Removing FileInfo of DataObject (ObjectTypeName: {objectTypeName}, GGUID: {gguid})");
            
            var queryService = _databaseConnection.CreateTableQuery<OpenSyncFileInfo>();
            var databaseOperator = _databaseConnection.CreateDatabaseOperator();

            // Every file info row for this type and GGUID is selected, so all attachments of the
            // record are deleted together.
            queryService.Where(info => info.ObjectTypeName == (string)objectTypeName && info.Gguid == gguid);

            var fileInfos = _dataObjectUtil.CreateDataObjectFileInfos(queryService.Entries());
            // The delete runs on a worker thread so the caller's thread is not blocked.
            await Task.Run(() => databaseOperator.Delete(fileInfos));
        }

        #region private methods
        
        private async Task KeepFavoriteInformation(DataObjectList dataObjects)
        {
            await UpdateFavorizationState(_databaseConnection.CreateTableQuery<OpenSyncDataObject>(), dataObjects);
        }
        
        /// <summary>
        /// Resets the row to the synced state: no pending operation, and no original content or
        /// delta to replay.
        /// </summary>
        private OpenSyncDataObject ClearChanges(OpenSyncDataObject dataObject)
        {
            dataObject.ChangeType = SyncOperationType.None;
            dataObject.OriginalContent = null;
            dataObject.ChangeDelta = null;
            return dataObject;
        }

        private static Func<IDataObject, bool> IsFavorite(IReadOnlyList<OpenSyncDataObject> favorites)
        {
            // A match needs both GGUID and object type, since the same GGUID may occur under
            // different types.
            return dataObject => favorites.Any(favorite => favorite.Gguid == dataObject.GGUID && (ObjectTypeName)favorite.ObjectTypeName == dataObject.ObjectTypeName);
        }

        /// <summary>
        /// Rows with a pending change count as changed sync records. Rows with no change, and rows
        /// created offline, are excluded because they are not changed sync records.
        /// </summary>
        private static bool IsChangedSyncRecord(OpenSyncDataObject dataObject)
        {
            // exclude changed SyncRecords
            return dataObject.ChangeType != SyncOperationType.None &&
                   dataObject.ChangeType != SyncOperationType.CreatedOffline;
        }

        private async Task InsertOrReplaceDataObject(IDataObject dataObject, OpenSyncDataObject openSyncDataObject)
        {
            var objectTypeName = dataObject.ObjectTypeName;            
            var dbOperator = _databaseConnection.CreateDatabaseOperator();

            if (!(dataObject is IXrmObject xrmObject))
                await dbOperator.Insert(openSyncDataObject);
            else
            {
                // For XRM objects the existing row with the same type and GGUID is looked up
                // first, so a locally edited schedule can be merged rather than overwritten.
                var entries = _databaseConnection.CreateTableQuery<OpenSyncDataObject>()
                    .Where(entry => entry.ObjectTypeName == (string)objectTypeName)
                    .Where(entry => entry.Gguid == (string)dataObject.GGUID)
                    .Entries();

                if (entries.Count == 0)
                    await dbOperator.Insert(openSyncDataObject);
                else
                {
                    var localDataObject = _dataObjectUtil.CreateDataObject(entries[0]);
                    var localXrmObject = localDataObject as IXrmObject;

                    XrmObject newXrmObject;
                    var localSyncSchedule = localXrmObject?.GetField(FieldNames.Data.SyncSchedule) as LocalSyncSchedule;
                    var syncSchedule = xrmObject.GetField(FieldNames.Data.SyncSchedule) as LocalSyncSchedule;
                    // merge manually filled entities with updated ones from backend
                    if (localSyncSchedule == null || entries[0].ChangeType != SyncOperationType.Updated)
                    {
                        newXrmObject = (XrmObject) xrmObject;
                    }
                    else
                    {
                        if (syncSchedule == null)
                        {
                            // The stored row holds a local schedule from an offline edit but the
                            // backend copy has none, so a fresh schedule keyed by the same GGUID
                            // is attached and wired to raise change events for this object.
                            var newSyncSchedule = new LocalSyncSchedule(xrmObject.GGUID);
                            xrmObject = xrmObject.TypedSet(FieldNames.Data.SyncSchedule, newSyncSchedule);
                            newSyncSchedule.OnLocalChange += (sender, changeType) => OnDataObjectChanged(objectTypeName, dataObject.GGUID, changeType);
                            newXrmObject = (XrmObject)xrmObject;
                        }
                        else
                        {
                            // Both schedules exist and the stored row is marked Updated, so the
                            // backend schedule is merged with the locally edited one; the merged
                            // instance replaces the field and gets its own change handler.
                            var newSyncSchedule = syncSchedule.Merge(localSyncSchedule);
                            xrmObject = xrmObject.TypedSet(FieldNames.Data.SyncSchedule, newSyncSchedule);
                            newSyncSchedule.OnLocalChange += (sender, changeType) => OnDataObjectChanged(objectTypeName, dataObject.GGUID, changeType);
                            newXrmObject = (XrmObject)xrmObject;
                        }
                    }                    

                    try
                    {
                        // The in-form edit flag is copied from the attribute list back onto the
                        // field, so it is set on the object passed on below; an object without it
                        // raises AttributeNotFoundException, which is swallowed.
                        var index = newXrmObject.ToAttributeEditableList().ToList().FindIndex(a => a.Key == FieldNames.Forms.InFormEditMode);
                        if (index >= 0)
                        {
                            var attribute = (LocalAttributeContainer)newXrmObject.ToAttributeEditableList().ToList()[index];
                            newXrmObject.SetField(FieldNames.Forms.InFormEditMode, attribute.TypedValue);
                        }
                    }
                    catch (AttributeNotFoundException e)
                    {

                    }

                    var updatedSyncDataObject = localDataObject as IReferableObject;
                    if (updatedSyncDataObject != null)
                    {
                        updatedSyncDataObject.SetGGUID(openSyncDataObject.Gguid, openSyncDataObject.LocalId);
                        await dbOperator.Insert(updatedSyncDataObject);
                        var metaDatahandler = _databaseConnection.CreateMetaDataDatabaseHandler();
                        await metaDatahandler.MergeFormMetaData(updatedSyncDataObject.ObjectTypeName, updatedSyncDataObject.GGUID, xrmObject.ToAttributeEditableList());
                    }
                }
            }
            // Cache update and change notification run on every path, including the plain insert
            // for non-XRM objects and the case of no existing row.
            _databaseCache.TryUpdateDataObject(dataObject);
            OnDataObjectChanged(objectTypeName, dataObject.GGUID, openSyncDataObject.ChangeType);
        }
        
        private async Task InsertOrReplaceAll(IEnumerable<IDataObject> dataObjects, IEnumerable<OpenSyncDataObject> openSyncDataObjects)
        {
            // Changed sync records are removed for each object before the bulk insert, so the
            // insert is not blocked by a stale pending row.
            foreach (var dataObject in dataObjects)
            {
                await RemoveChangedSyncRecords(dataObject);
            }
            var dbOperator = _databaseConnection.CreateDatabaseOperator();
            await dbOperator.InsertAll(openSyncDataObjects);
        }

        private async Task<IEnumerable<IDataObject>> LoadDataObjects(string objectTypeName, string searchTerm)
        {
            // An empty search term returns no results instead of every record of the type.
            if (string.IsNullOrEmpty(searchTerm))
                return new List<IDataObject>();

            var conditionFiledEntry =
                await _databaseConnection.CreateMetaDataDatabaseHandler().TryLoadSearchDefinitionMetaData(objectTypeName);
            // Without search definition metadata the type is treated as not searchable, and an
            // empty list is returned.
            if (conditionFiledEntry == null)
                return new List<IDataObject>();

            var folderStates = await _databaseConnection.CreateMetaDataDatabaseHandler().GetFolderStates(objectTypeName);
            
            var queryService = _databaseConnection.CreateTableQuery<OpenSyncSearchDataObject>();

            // The search index is joined to the data object table on LocalId, so columns of both
            // tables are read into each entry.
            queryService.AddJoin(DataObjectEntryTableName, "LocalId", nameof(OpenSyncSearchDataObject.LocalId));
            queryService.Columns($"{DataObjectEntryTableName}.*", DataObjectEntryTableName);
            queryService.Columns($"{SearchDefinitionIndexTableName}.*", SearchDefinitionIndexTableName);

            queryService.Where(entry => entry.ObjectTypeName == objectTypeName);
            queryService.Where(entry => entry.ChangeType != (int) SyncOperationType.Deleted);
            // Splitting on single spaces gives AND semantics: each word adds its own Contains
            // filter, so every word must appear in the content. Double spaces yield an empty word,
            // which matches everything.
            var searchTerms = searchTerm.Split(' ');
            foreach (var search in searchTerms)
            {
                queryService.Where(entry => entry.Content.Contains(search));
            }

            // Null entries are dropped before the tags are built, so every tag comes from a
            // materialised row.
            var openSyncDataObjects = queryService.Entries().Where(entry => entry != null);

            var tagList = openSyncDataObjects.Select(ods => new DataObjectTag((ObjectTypeName) ods.ObjectTypeName, (GUID) ods.Id)).ToList();
            var folders = tagList;
            var syncDataObjects = await GetOpenSyncDataObjects(tagList);
            var dataObjects = _dataObjectUtil.CreateDataObjects(syncDataObjects);

            //only load favorites of requested objecttype
            if (dataObjects.Any())
            {
                await KeepFavoriteInformation(new DataObjectList(dataObjects));
            }
            //only load folderState of requested objecttype
            await InternalLoadFolderStates(folders, folderStates);
            
            return dataObjects;
        }

        private async Task RemoveAdditionalDataObjectEntries(string objectTypeName, string gguid)
        {
            var queryService = _databaseConnection.CreateTableQuery<OpenSyncDataObject>();
            queryService.Where(entry => entry.ObjectTypeName == objectTypeName && entry.Gguid == gguid);
            var removableEntries = queryService.Entries();
            foreach (var removable in removableEntries)
            {
                await _databaseConnection.CreateDatabaseOperator().Delete(removable);    
            }
        }

        private async Task<OpenSyncDataObject> GetOpenSyncDataObject(GUID gguid, ObjectTypeName objectTypeName)
        {
            var queryService = _databaseConnection.CreateTableQuery<OpenSyncDataObject>();
            // A null GGUID cannot identify a row, so null is returned without querying.
            if (gguid != null)
                queryService.Where(x => x.Gguid == gguid && x.ObjectTypeName == objectTypeName);
            else
                return null;

            // Rows marked Deleted are skipped, so a soft-deleted record reads as absent.
            return (await queryService.ToList()).Where(x=> x.ChangeType != SyncOperationType.Deleted).FirstOrDefault();
        }

        #endregion private methods

        public async Task StoreDataObject(IDataObject dataObject)
        {
             
            await InsertOrReplaceDataObject(dataObject, _dataObjectUtil.CreateOpenSyncDataObject(dataObject));
        }

        private async Task<OpenSyncDataObject> GetOpenSyncDataObjectForOfflineChange(IDataObject dataObject)
        {
            var queryService = _databaseConnection.CreateTableQuery<OpenSyncDataObject>();
            var objectTypeName = dataObject.ObjectTypeName.ToString();

            IEnumerable<OpenSyncDataObject> dataObjectsResult;
            // With a GGUID the lookup is narrowed to type and GGUID; otherwise the first row of
            // the whole table is returned, or null when the table is empty.
            if (dataObject.GGUID != null)
                dataObjectsResult = queryService.Where(x => x.ObjectTypeName == objectTypeName && x.Gguid == dataObject.GGUID.ToString()).Entries();
            else
                dataObjectsResult = queryService.Entries();
            return dataObjectsResult != null ? dataObjectsResult.FirstOrDefault() : null;
        }
        
        private async Task<IReadOnlyList<OpenSyncDataObject>> GetOpenSyncDataObjects(ICollection<DataObjectTag> tags)
        {
            var dataObjects = new OpenSyncDataObject[tags.Count];
            // Lookups run in parallel, and each result is written to the slot matching its tag's
            // index, so the output keeps the input order; a slot stays null where no live row
            // exists.
            await Task.WhenAll(tags.Select(async (tag, tagIndex) =>
            {
                var entry = await GetOpenSyncDataObject(tag.GGUID, tag.ObjectTypeName);
                dataObjects[tagIndex] = entry;
            }));
            return dataObjects;
        }

        private async Task<DataObjectList> GetDataObjects(IList<DataObjectTag> tags)
        {
             
            return await InternalGetDataObjects(tags);
        }

        private async Task<IReadOnlyList<LinkedDataObject>> GetLinkedDataObjects(ICollection<LinkResultObject> linkResults)
        {
            // Same index-preserving pattern: a slot stays null when the target is missing or
            // deleted, so callers must expect null entries.
            var linkedDataObjects = new LinkedDataObject[linkResults.Count];
            await Task.WhenAll(linkResults.Select(async (linkResult, linkResultIndex) =>
            {
                var entry = await GetOpenSyncDataObject(linkResult.Target.Guid, linkResult.Target.ObjectTypeName);
                if (entry != null && entry.ChangeType != SyncOperationType.Deleted)
                {
                    var dataObject = _dataObjectUtil.CreateDataObject(entry);
                    linkedDataObjects[linkResultIndex] = new LinkedDataObject(linkResult, dataObject);
                }
            }));
            return linkedDataObjects;
        }

        private void AssertOfflineSaveableDataObject(IDataObject dataObject)
        {
            // Saving a converted appointment offline throws instead of storing it.
            if (IsConvertedToTeamsAppointment(dataObject))
                throw new SavingTeamsAppointmentNotPossibleException();
        }

        private bool IsConvertedToTeamsAppointment(IDataObject dataObject)
        {
            // Only appointments can be converted; other types always pass.
            if (dataObject.ObjectTypeName != ObjectTypeNames.Appointment)
                return false;
            // For an object being saved, only a change of SyncState made in this edit counts; a
            // value of -30 that was already stored does not block the save.
            if (dataObject is SavingDataObject savingDataObject)
            {
                return savingDataObject.DirtyFieldNames.Contains(FieldNames.Appointment.SyncState) &&
                       savingDataObject.GetField<int>(FieldNames.Appointment.SyncState) == -30;
            }
            return dataObject.GetField<int>(FieldNames.Appointment.SyncState) == -30;
        }

        private static void SetLastUsed(OpenSyncDataObject dataObject)
        {
            // LastUsed is stored in UTC, so comparisons do not depend on the device time zone.
            dataObject.LastUsed = System.DateTime.Now.ToUniversalTime();
        }
    }
}
