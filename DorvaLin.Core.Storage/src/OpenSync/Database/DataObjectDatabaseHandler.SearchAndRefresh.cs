using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
    /// <summary>
    /// Database handler for data objects.
    /// </summary>
    public sealed partial class DataObjectDatabaseHandler : OpenSyncDatabaseHandlerBase, IDataObjectDatabaseHandler
    {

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
                var result = await connection.QueryAsync<OpenSyncDataObject>(expr => expr.ObjectTypeName == objectTypeName);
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
        
        #endregion
    }
}
