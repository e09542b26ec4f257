/*
 * Reads data objects of one type from the offline sync database and hands them back as
 * DataObjectList results, either as one record or as a page of records. Pages are numbered from 1,
 * so a page skips entriesPerPage * (page - 1) items and takes the next entriesPerPage.
 * GetDataObjects does its paging inside the database query, while GetDataObjectList and Search
 * load and filter the full set first and then page it in memory. Stored records become DataObjects
 * through _dataObjectUtil.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Storage.Common.Backend;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.Backend.Services.Querying;
using LorleRix.Backend.Services.Querying.Columns;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
    public sealed partial class DataObjectDatabaseHandler : OpenSyncDatabaseHandlerBase, IDataObjectDatabaseHandler
    {

        public async Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, Query query, string searchTerm, bool includeUncommittedRecords, int entriesPerPage, int page)
        {
            var dataObjects = await GetDataObjectList(objectTypeName, query, searchTerm, includeUncommittedRecords);

            // For example, entriesPerPage 20 and page 3 skip 40 objects and return objects 41 to
            // 60 of the list built by the overload.
            return new DataObjectList(dataObjects.Objects.Skip((entriesPerPage * (page - 1))).Take(entriesPerPage));
        }

        public async Task<DataObjectList> GetDataObjects(ObjectTypeName objectTypeName, int entriesPerPage, int page)
        {
            var database = await GetConnectionAsync();
            var objectTypeNameString = objectTypeName?.ToString();

            IReadOnlyList<OpenSyncDataObject> openSyncDataObjects;
            // A value of -1 turns paging off, and every stored object of the type is returned.
            if (entriesPerPage == -1)
            {
                openSyncDataObjects = await database.QueryAsync<OpenSyncDataObject>(dataObject => dataObject.ObjectTypeName == objectTypeNameString);
            }
            else
            {
                // The type name goes into the query as a parameter.
                openSyncDataObjects = await database.QueryAsync<OpenSyncDataObject>(builder =>
                {
                    builder.Where(dataObject => dataObject.ObjectTypeName == objectTypeNameString);
                    builder.Skip(entriesPerPage * (page - 1));
                    builder.Take(entriesPerPage);
                });
            }
            return new DataObjectList(_dataObjectUtil.CreateDataObjectList(openSyncDataObjects).Objects);
        }

        public async Task<DataObject> LoadDataObject(GUID gguid, ObjectTypeName objectTypeName, bool tagAsRecentlyUsed = false)
        {
            var openSyncDataObject = await GetOpenSyncDataObject(gguid, objectTypeName);

            // A record marked as deleted is reported the same way as one that does not exist.
            if (openSyncDataObject == null || openSyncDataObject.ChangeType == SyncOperationType.Delete)
            {
                throw new OfflineNotFoundException();
            }

            if (tagAsRecentlyUsed)
            {
                // The timestamp write is not awaited, so the object is returned without waiting
                // for it.
                SaveLastUsedTimeStamp(openSyncDataObject).Forget();
            }

            return _dataObjectUtil.CreateDataObject(openSyncDataObject);
        }

        public async Task<DataObjectList> GetRecentlyUsedObjects(ObjectTypeName objectTypeName, IEnumerable<GUID> recordGuids)
        {
            // Each GUID is paired with the same object type to build the tags that the
            // GetDataObjects overload loads.
            var listOfGUIDs = recordGuids.Select(guid => new DataObjectTag(objectTypeName, guid)).ToList();
            return await GetDataObjects(listOfGUIDs);
        }

        public async Task<IDataObjectList> Search(string searchTerm, Query query, int entriesPerPage, int page)
        {
            // Only Product objects are searched, whatever the query says.
            var dataObjects = await LoadDataObjects((string)ObjectTypeNames.Product, searchTerm);

            var filter = _queryModifierService.ProcessFilter(query?.Filter, ObjectTypeNames.Product);
            var ordering = _queryModifierService.ProcessOrdering(query?.OrderBy, new QueryColumns(), ObjectTypeNames.Product);

            // The filters run before ordering, and paging comes last, so a page is cut from the
            // filtered and ordered list.
            dataObjects = await FilterDataObjectListByTeam(ObjectTypeNames.Product, dataObjects, query?.TeamFilter);
            dataObjects = FilterDataObjects(dataObjects, filter, false);

            // The extra active-only filter applies only when the setting equals this exact string;
            // a missing session or setting skips it.
            if (_session?.Settings?.Opportunity?.ProductSearchFilter == "( ITDACTIVE = TRUE )")
            {
                dataObjects = dataObjects.Where(dataObject => dataObject.GetField<bool>(FieldNames.Product.ItdActive));
            }

            dataObjects = OrderDataObjects(dataObjects, ordering);

            return new DataObjectList(dataObjects.Skip(entriesPerPage * (page - 1)).Take(entriesPerPage));
        }
    }
}
