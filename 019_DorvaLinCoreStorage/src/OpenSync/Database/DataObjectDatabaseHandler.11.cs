using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Communication;
using DorvaLin.Core.Storage.Authentication;
using DorvaLin.Core.Storage.Backends;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Connectivity;
using DorvaLin.Core.Storage.DataObjects;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.DataStorage.Common;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using DorvaLin.Core.Storage.OpenSync.Database.QueryExpressions;
using DorvaLin.Core.Storage.OpenSync.Database.QueryExpressions.Internal;
using DorvaLin.Core.Storage.Queries;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using ObjectPath = LorleRix.DomainEntity.Synchronization.ObjectPath;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
    /// <summary>
    /// Database handler for data objects.
    /// </summary>
    public sealed partial class DataObjectDatabaseHandler : OpenSyncDatabaseHandlerBase, IDataObjectDatabaseHandler
    {
        
        /// <summary>
        /// Loads each search hit one after another, awaiting each before the next, so the result
        /// keeps the search order; an empty search gives an empty list.
        /// </summary>
        private async Task<IEnumerable<IDataObject>> LoadDataObjects(IEnumerable<OpenSyncSearchDataObject> searchResult)
        {
            var result = new List<IDataObject>();
            foreach (var r in searchResult)
            {
                result.Add(await GetDataObject(r.Guid, r.ObjectTypeName, false));
            }
            return result;
        }

        #region Implement the IDataObjectDatabaseHandler interface
        
        /// <summary>
        /// Finds data objects that match the specified search term in the whole database.
        /// </summary>
        /// <param name="objectTypeName">The type of the data object.</param>
        /// <param name="searchTerm">The search term.</param>
        /// <returns>Search results.</returns>
        public async Task<IEnumerable<IDataObject>> SearchDataObjectsAsync(string objectTypeName, string searchTerm)
        {
            var connection = await GetConnectionAsync();
            // Filtering terms go through full-text search, which covers every type, so results are
            // narrowed to the requested type afterwards; otherwise all records of the type are
            // returned.
            if (IsFilteringSearchTerm(searchTerm))
            {
                var result = await connection.FullTextSearchAsync<OpenSyncSearchDataObject>(searchTerm);
                // The type filter runs before loading, so only matching rows cost a GetDataObject
                // call.
                return await LoadDataObjects(result.Where((item) => item.ObjectTypeName == objectTypeName).ToList());
            }
            else
            {
                var result = await connection.QueryAsync<OpenSyncDataObject>((expr) => { return expr.ObjectTypeName == objectTypeName; });
                var list = _dataObjectUtil.CreateDataObjectList(result);
                return list.Objects;
            }
        }

        /// <summary>
        /// Saves the last used time stamp of the data object's sync record unless the record is a pending insert.
        /// </summary>
        /// <param name="gguid">The guid.</param>
        /// <param name="objectTypeName">Name of the object type.</param>
        /// <returns></returns>
        public async Task SaveLastUsedTimeStamp(GUID gguid, ObjectTypeName objectTypeName)
        {
            var syncRecord = await GetOpenSyncDataObject(gguid, objectTypeName);
            // A pending insert keeps its record unchanged; a missing record is ignored rather than
            // created.
            if (syncRecord != null && syncRecord.ChangeType != SyncOperationType.Inserted)
            {
                await SaveLastUsedTimeStamp(syncRecord);
            }
        }

        /// <summary>
        /// Refreshes local dataobject by syncing all complete objects after given dataObject.MaxJournalId
        /// </summary>
        /// <param name="dataObject">local dataObject to get synced</param>
        /// <param name="forceOverwriteExistingChanges">indicates if existing local changes should be overwritten</param>
        /// <param name="dependentDataObjects">DataObjects with composite relations that should be synced too</param>
        /// <returns></returns>
        public async Task RefreshChangeDeltaAsync(IDataObject dataObject, bool forceOverwriteExistingChanges = false, IReadOnlyDictionary<ObjectTypeName, IDataObjectList> dependentDataObjects = null)
        {
            if (_serverFeatureSet.OpenSyncOffline.IsAvailable)
            {
                // if syncrecord does not exist because data object is not completly avaliabe on the client
                // it does not need any updates
                if (!dataObject.MaxJournalId.HasValue)
                {
                    return;
                }
            }

            // Runs even when the refresh is skipped below for unsynced local edits; in that case
            // the record keeps its content and only the dependents step can still change anything,
            // and only when overwriting is forced.
            await RefreshDataObjectAsync(dataObject, false, forceOverwriteExistingChanges);

            // Dependent children are only rewritten when overwriting is forced, so a normal
            // refresh never touches child records even if a dictionary is passed.
            if (dependentDataObjects != null && forceOverwriteExistingChanges)
            {
                await RefreshDependentDataObjectsAsync(dataObject, dependentDataObjects);
            }
        }

        /// <summary>
        /// Refreshes the local dataobject with the specified guid and type using the sync manager
        /// Adds missing data objects
        /// Note: Should be a private method and hence all modifications should be made in the method that calls this method version!
        /// </summary>
        /// <param name="dataObject"></param>
        /// <param name="addIfMissing"></param>
        /// <param name="forceOverwriteExistingChanges"></param>
        /// <returns></returns>
        public async Task RefreshDataObjectAsync(IDataObject dataObject, bool addIfMissing, bool forceOverwriteExistingChanges)
        {
            var syncRecord = await GetOpenSyncDataObject(dataObject.GGUID, dataObject.ObjectTypeName);
            if (syncRecord == null)
            {
                // Without addIfMissing a data object that has no local sync record is not created,
                // so refreshing an unknown object does nothing.
                if (addIfMissing == false)
                {
                    return;
                }
                syncRecord = _dataObjectUtil.CreateOpenSyncDataObject(dataObject);
            }

            // A record with unsynced local edits is left untouched unless overwriting is forced;
            // returning here keeps those edits from being replaced by server content.
            if (forceOverwriteExistingChanges == false && IsChangedSyncRecord(syncRecord))
            {
                // this dataobject has offline changes and we do not want to refresh!
                return;
            }

            SetChangeDeltaRefresh(dataObject.ObjectTypeName, dataObject.GGUID, dataObject.MaxJournalId, syncRecord);
            // Must run before Content is replaced: the previous content becomes the original, so a
            // later comparison sees what the refresh changed.
            syncRecord.OriginalContent = syncRecord.Content;
            syncRecord.Content = EntityJsonConverter.Serialize<IDataObject>(dataObject, _dataObjectUtil.DataObjectContentContractResolver);
            SetLastUsed(syncRecord);
            await InsertOrReplaceDataObject(dataObject, syncRecord);
        }

        /// <summary>
        /// Updates the sync record of the composites childs (i.e. sets everything for update)
        /// </summary>
        /// <param name="parentDataObject"></param>
        /// <param name="dependentDataObjects"></param>
        private async Task RefreshDependentDataObjectsAsync(IDataObject parentDataObject, IReadOnlyDictionary<ObjectTypeName, IDataObjectList> dependentDataObjects)
        {
            var connection = await GetConnectionAsync();
            foreach (var dependent in dependentDataObjects)
            {
                var syncRecords = await connection.QueryAsync<OpenSyncDataObject>((expr) =>
                    {
                        // Only children of this parent that are stored as updated are matched;
                        // inserted or unchanged children of the same type are not refreshed here.
                        return expr.ObjectTypeName == dependent.Key && expr.ParentGuid == parentDataObject.GGUID.ToString() && expr.ChangeType == SyncOperationType.Updated;
                    });
                foreach (var syncRecord in syncRecords)
                {
                    var guid = GUID.CreateFromString(syncRecord.Guid);
                    var dataObject = dependent.Value.Objects.FirstOrDefault(d => d.GGUID.Equals(guid));
                    // A stored child with no matching object in the supplied list is skipped and
                    // keeps its current record.
                    if (dataObject == null)
                    {
                        continue;
                    }

                    SetChangeDeltaRefresh(dependent.Key, guid, dataObject.MaxJournalId, syncRecord);
                    SetDataObjectContent(dataObject, syncRecord);
                    await InsertOrReplaceDataObject(dataObject, syncRecord);
                }
            }
        }
        
        #endregion
    }
}
