/*
 * Keeps the local store of data objects in step with the server side and serves lookups from it.
 * Each helper fetches the shared connection through GetConnectionAsync and queries rows by object
 * type and GGUID, both held as strings. Tags and link targets are resolved concurrently into
 * arrays indexed like their input, so results keep input order, and unresolved slots are dropped
 * afterwards. Incoming objects inherit the local favorite flag. Appointment saves are refused when
 * they mark the record as converted to a Teams appointment.
 */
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

            var objectTypeNameString = objectTypeName.ToString();
            var gguidString = gguid.ToString();
            // Every OpenSyncFileInfo row matching both keys is deleted, not just one, and the
            // query is awaited on the connection obtained just before.
            await (await GetConnectionAsync()).DeleteAsync<OpenSyncFileInfo>(info => info.ObjectTypeName == objectTypeNameString && info.Gguid == gguidString);
        }

        #region private methods
        
        private async Task KeepFavoriteInformation(DataObjectList dataObjects)
        {
            // Records that are favorites locally stay marked as favorites when the server copy
            // replaces them.
            var connection = await GetConnectionAsync();
            // The favorites are read once and then scanned for each incoming object, so the cost
            // grows with objects times favorites. The flag is only ever set to true here, never
            // cleared.
            var favorites = await connection.QueryAsync<OpenSyncDataObject>(dataObject => dataObject.FavorizationState == Common.FavorizationState.Favorized);

            foreach (var dataObject in dataObjects.Objects.Where(IsFavorite(favorites)))
            {
                dataObject.IsFavorite = true;
            }
        }
        
        private OpenSyncDataObject ClearChanges(OpenSyncDataObject dataObject)
        {
            // After this reset, IsChangedSyncRecord returns false for the row. The same instance
            // is returned so the call can be chained.
            dataObject.ChangeType = SyncOperationType.None;
            dataObject.OriginalContent = null;
            dataObject.ChangeDelta = null;
            return dataObject;
        }

        private static Func<IDataObject, bool> IsFavorite(IReadOnlyList<OpenSyncDataObject> favorites)
        {
            // Both GGUID and object type must match, so a favorite of one type does not mark an
            // object of another type that shares its GGUID.
            return dataObject => favorites.Any(favorite => favorite.Gguid == dataObject.GGUID && (ObjectTypeName)favorite.ObjectTypeName == dataObject.ObjectTypeName);
        }

        /// <summary>
        /// Deleted counts as changed here, while None and CreatedOffline do not.
        /// </summary>
        private static bool IsChangedSyncRecord(OpenSyncDataObject dataObject)
        {
            // exclude changed SyncRecords
            return dataObject.ChangeType != SyncOperationType.None &&
                   dataObject.ChangeType != SyncOperationType.CreatedOffline;
        }

        private async Task InsertOrReplaceDataObject(IDataObject dataObject, OpenSyncDataObject openSyncDataObject)
        {
            // One row per type and GGUID (the unique "primaryKey" index), so the row is replaced
            // together with its search entry.
            await UpdateOpenSyncDataObjectAsync(openSyncDataObject, dataObject);
        }
        
        private async Task InsertOrReplaceAll(IEnumerable<IDataObject> dataObjects, IEnumerable<OpenSyncDataObject> openSyncDataObjects)
        {
            // The arguments are passed in the reverse order of this method's own parameters.
            await AddOrReplaceAll(openSyncDataObjects, dataObjects);
        }

        private async Task<IEnumerable<IDataObject>> LoadDataObjects(string objectTypeName, string searchTerm)
        {
            // A null or empty search term yields an empty list without touching the database.
            if (string.IsNullOrEmpty(searchTerm))
                return new List<IDataObject>();

            var dataObjects = (await SearchDataObjectsAsync(objectTypeName, searchTerm)).ToList();

            // The favorites query is skipped when the search found nothing.
            if (dataObjects.Any())
            {
                await KeepFavoriteInformation(new DataObjectList(dataObjects));
            }

            return dataObjects;
        }

        private async Task RemoveAdditionalDataObjectEntries(string objectTypeName, string gguid)
        {
            var connection = await GetConnectionAsync();
            var removableEntries = await connection.QueryAsync<OpenSyncDataObject>(entry => entry.ObjectTypeName == objectTypeName && entry.Gguid == gguid);
            // Only the last written entry stays.
            if (removableEntries.Count > 1)
            {
                // All matching rows are deleted before the kept one is reinserted, so it is not
                // stored alongside its old copy. With zero or one match nothing changes. Which row
                // counts as last depends on the order the query returns.
                await connection.DeleteAsync<OpenSyncDataObject>(entry => entry.ObjectTypeName == objectTypeName && entry.Gguid == gguid);
                await connection.InsertAsync(removableEntries[removableEntries.Count - 1]);
            }
        }

        private async Task<OpenSyncDataObject> GetOpenSyncDataObject(GUID gguid, ObjectTypeName objectTypeName)
        {
            // A null GGUID short-circuits to null without opening a query.
            if (gguid == null)
                return null;

            var gguidString = gguid.ToString();
            var objectTypeNameString = objectTypeName.ToString();
            var entries = await (await GetConnectionAsync()).QueryAsync<OpenSyncDataObject>(x => x.Gguid == gguidString && x.ObjectTypeName == objectTypeNameString);

            // Rows marked Deleted are ignored. If several rows remain, the first in query order
            // wins, and if every row is deleted the result is null.
            return entries.Where(x => x.ChangeType != SyncOperationType.Deleted).FirstOrDefault();
        }

        #endregion private methods

        public async Task StoreDataObject(IDataObject dataObject)
        {
             
            await InsertOrReplaceDataObject(dataObject, _dataObjectUtil.CreateOpenSyncDataObject(dataObject));
        }

        private async Task<OpenSyncDataObject> GetOpenSyncDataObjectForOfflineChange(IDataObject dataObject)
        {
            var connection = await GetConnectionAsync();
            var objectTypeName = dataObject.ObjectTypeName.ToString();

            if (dataObject.GGUID != null)
            {
                var gguid = dataObject.GGUID.ToString();
                return await connection.QueryFirstOrDefaultAsync<OpenSyncDataObject>(x => x.ObjectTypeName == objectTypeName && x.Gguid == gguid);
            }
            return await connection.QueryFirstOrDefaultAsync<OpenSyncDataObject>();
        }
        
        private async Task<IReadOnlyList<OpenSyncDataObject>> GetOpenSyncDataObjects(ICollection<DataObjectTag> tags)
        {
            // Each task writes only its own index, so the lookups run in parallel without clashing
            // and the output follows tag order. Tags with no stored row leave a null slot for the
            // caller to filter.
            var dataObjects = new OpenSyncDataObject[tags.Count];
            await Task.WhenAll(tags.Select(async (tag, tagIndex) =>
            {
                var entry = await GetOpenSyncDataObject(tag.GGUID, tag.ObjectTypeName);
                dataObjects[tagIndex] = entry;
            }));
            return dataObjects;
        }

        private async Task<DataObjectList> GetDataObjects(IList<DataObjectTag> tags)
        {
            // Tags without a stored record are skipped.
            return _dataObjectUtil.CreateDataObjectList((await GetOpenSyncDataObjects(tags)).Where(entry => entry != null));
        }

        private async Task<IReadOnlyList<LinkedDataObject>> GetLinkedDataObjects(ICollection<LinkResultObject> linkResults)
        {
            // This uses the same index-per-task pattern as the tag lookup. A slot stays null when
            // the target is missing or deleted.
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
            // Links whose target is not stored locally are left out.
            return linkedDataObjects.Where(linkedDataObject => linkedDataObject != null).ToList();
        }

        private void AssertOfflineSaveableDataObject(IDataObject dataObject)
        {
            // Objects that fail this check are rejected before anything is written.
            if (IsConvertedToTeamsAppointment(dataObject))
                throw new SavingTeamsAppointmentNotPossibleException();
        }

        private bool IsConvertedToTeamsAppointment(IDataObject dataObject)
        {
            // Only appointments can be in this state, and other types return false at once.
            if (dataObject.ObjectTypeName != ObjectTypeNames.Appointment)
                return false;
            // For a SavingDataObject the value counts only if SyncState is among the dirty fields,
            // meaning this save sets it. An unchanged stored -30 does not block the save.
            if (dataObject is SavingDataObject savingDataObject)
            {
                return savingDataObject.DirtyFieldNames.Contains(FieldNames.Appointment.SyncState) &&
                       savingDataObject.GetField<int>(FieldNames.Appointment.SyncState) == -30;
            }
            return dataObject.GetField<int>(FieldNames.Appointment.SyncState) == -30;
        }

        private static void SetLastUsed(OpenSyncDataObject dataObject)
        {
            // The timestamp is kept in UTC, so it compares the same regardless of the device's
            // time zone.
            dataObject.LastUsed = System.DateTime.Now.ToUniversalTime();
        }
    }
}
