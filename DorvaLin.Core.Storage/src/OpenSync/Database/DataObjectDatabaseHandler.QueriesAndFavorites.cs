/*
 * Reads and writes stored data objects for this handler. It lists objects of one type that have a
 * search entry, filtered by a processed query and optionally capped, and it reads the object types
 * listed in a metadata row. Private helpers store one or many objects and refresh their search
 * entries, decide whether a date range lies near the last sync time, build a map of favorite
 * states and mark listed objects as favorites. Each method first awaits the shared connection from
 * GetConnectionAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using FavorizationState = DorvaLin.Core.Storage.Common.FavorizationState;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
    public sealed partial class DataObjectDatabaseHandler : OpenSyncDatabaseHandlerBase, IDataObjectDatabaseHandler
    {
        #region IDataObjectDatabaseHandler Members

        public async Task<IDataObjectList> GetDataObjectsAsync(Query query, ObjectTypeName objectTypeName, int? limit = null)
        {
            var connection        = await GetConnectionAsync();
            var queryFilter       = _queryModifierService.ProcessFilter(query?.Filter, objectTypeName);
            var objectTypeNameString = objectTypeName.ToString();
            var hasLimit = (limit.HasValue && limit.Value > 0);

            // Records of the type that have a search entry; the type name goes in as a parameter.
            var searchEntryIds = new HashSet<string>((await connection.QueryAsync<OpenSyncSearchDataObject>()).Select(entry => entry.Id));
            // A row is kept only if some search entry Id equals its Gguid and type name joined by
            // an underscore; for example, Gguid a1 of type Task needs entry Id a1_Task.
            var openSyncDataObjects = (await connection.QueryAsync<OpenSyncDataObject>(dataObject => dataObject.ObjectTypeName == objectTypeNameString))
                .Where(dataObject => searchEntryIds.Contains($"{dataObject.Gguid}_{dataObject.ObjectTypeName}"));
            var dataObjectList = _dataObjectUtil.CreateDataObjectList(openSyncDataObjects);
            var filteredDataObjects = FilterDataObjects(dataObjectList.Objects, queryFilter, false);

            // A limit of zero or less is treated as no limit. The limit is applied after filtering,
            // so it keeps the first matches in stored order.
            if (hasLimit)
                filteredDataObjects = filteredDataObjects.Take(limit.Value);

            return new
                DataObjectList(filteredDataObjects);
        }

        public async Task<IReadOnlyCollection<ObjectTypeName>> GetSearchColumnObjectTypesAsync()
        {
            var connection = await GetConnectionAsync();
            // The type list is held in a single metadata row under the key
            // searchColumnObjectTypeNames.
            var metadata   = await connection.QueryFirstOrDefaultAsync<OpenSyncMetadata>(o => o.Key == "searchColumnObjectTypeNames");

            // A missing row or a null value yields an empty array rather than null.
            if (metadata?.Value == null)
                return Array.Empty<ObjectTypeName>();

            // The value is split on commas with no trimming, so "A,B" gives types A and B, while
            // "A, B" gives a second name that starts with a space.
            var types = metadata.Value.Split(',').Select((type) => new ObjectTypeName(type)).ToArray();
            return types;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Writes the row first, then removes the old search entry for the object's type and GGUID
        /// and inserts a fresh one; if CreateSearchEntry returns null the object keeps no search
        /// entry, so GetDataObjectsAsync will not list it.
        /// </summary>
        async Task UpdateOpenSyncDataObjectAsync(OpenSyncDataObject openSyncDataObject, IDataObject dataObject)
        {
            var connection  = await GetConnectionAsync();
            await connection.InsertOrReplaceAsync(openSyncDataObject);

            await RemoveSearchEntry((string)((IReferableObject)dataObject).ObjectTypeName, ((IReferableObject)dataObject).GGUID);
            var openSyncSearchDataObject = CreateSearchEntry(dataObject);

            if (openSyncSearchDataObject != null)
                await connection.InsertOrReplaceAsync(openSyncSearchDataObject);
        }

        /// <summary>
        /// Compares dates only, ignoring time of day, and gives false when no last sync time
        /// exists. With last sync on day 50, a range ending on day 36 or earlier, or starting on
        /// day 92 or later, is not recent.
        /// </summary>
        async Task<bool> IsRecentSyncAsync(DateTime intervalStartTime, DateTime intervalEndTime)
        {
            var currentTime = await _syncDatabaseHandler.GetLastSyncTime();

            if (currentTime == null)
                return false;

            var timeIntervalNotRecent =
                intervalEndTime.Date <= currentTime.Value.AddDays(-14).Date;
            var timeIntervalTooRecent =
                intervalStartTime.Date >= currentTime.Value.AddDays(42).Date;

            return !timeIntervalNotRecent & !timeIntervalTooRecent;
        }

        /// <summary>
        /// Keeps rows whose state is anything but NotFavorized, keyed by Gguid; ToDictionary throws
        /// if two such rows share a Gguid.
        /// </summary>
        async Task<IDictionary<GUID, FavorizationState>> GetFavoriteMapFrom(ObjectTypeName updatedType)
        {
            var favorites = (await GetFavoriteAndFavorizationInProgressOpenSyncDataObjects(updatedType))
                            .Where(syncDataObject => syncDataObject.FavorizationState != FavorizationState.NotFavorized)
                            .ToDictionary(syncDataObject => (GUID)syncDataObject.Gguid, syncView => syncView.FavorizationState);

            return favorites;
        }

        /// <summary>
        /// Stores all rows in one call before rebuilding search entries from the given objects; the
        /// two sequences are not matched to each other here.
        /// </summary>
        async Task AddOrReplaceAll(IEnumerable<OpenSyncDataObject> openSyncDataObjects, IEnumerable<IDataObject> dataObjects)
        {
            var connection = await GetConnectionAsync();
            await connection.InsertOrReplaceAllAsync(openSyncDataObjects);
            await UpdateSearchTable(dataObjects);
        }

        /// <summary>
        /// Does nothing when the OpenSyncOffline feature is available; otherwise sets IsFavorite on
        /// each object that IsFavorite selects against rows stored as Favorized, and never clears
        /// the flag.
        /// </summary>
        async Task UpdateOutdatedFavorites(DataObjectList dataObjects)
        {
            if (_serverFeatureSet.OpenSyncOffline.IsAvailable)
                return;

            var connection = await GetConnectionAsync();
            var openSyncSyncDataObjects = await connection.QueryAsync<OpenSyncDataObject>(d => d.FavorizationState == FavorizationState.Favorized);

            foreach (var dataObject in dataObjects.Objects.Where(IsFavorite(openSyncSyncDataObjects)))
                dataObject.IsFavorite = true;
        }
        #endregion
    }
}
