/*
 * Declares the asynchronous contract for creating, reading, listing, updating and removing data
 * objects keyed by an ObjectTypeName and a GUID. It also covers their dependents, links, file
 * infos, favorite states and pending uploads. Creation and update are each split into two calls:
 * CreateDataObject is followed by StoreCreatedDataObject, and UpdateDataObject by
 * StoreUpdatedDataObject. Every member returns a Task except GetDependentTypes, which answers
 * synchronously. Inheriting IDatabaseHandler adds ResetDatabase to the same handler.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.Storage.Common.DatabaseHandler
{
    public interface IDataObjectDatabaseHandler : IDatabaseHandler
    {
        /// <summary>
        /// Returns only a DataObjectTag. The follow-up StoreCreatedDataObject takes the object
        /// again together with a GUID, not the tag.
        /// </summary>
        Task<DataObjectTag> CreateDataObject(IDataObject dataObject);

        Task StoreCreatedDataObject(IDataObject dataObject, GUID gguid);

        /// <summary>
        /// tagAsRecentlyUsed defaults to false. MarkDataObjectAsRecentlyUsed and RemoveDataObject
        /// take the same two keys, but MarkDataObjectAsRecentlyUsed puts ObjectTypeName first, so
        /// the argument order must be watched.
        /// </summary>
        Task<DataObject> GetDataObject(GUID gguid, ObjectTypeName objectTypeName, bool tagAsRecentlyUsed = false);

        Task UpdateDataObject(IDataObject dataObject);

        Task StoreUpdatedDataObject(IDataObject dataObject);

        Task DeleteDataObject(IDataObject dataObject);

        Task MarkDataObjectAsRecentlyUsed(ObjectTypeName objectTypeName, GUID gguid);

        /// <summary>
        /// teamFilter must be supplied, while filter is optional and defaults to null. The two
        /// DateTime bounds carry no Kind constraint in the signature.
        /// </summary>
        Task<DataObjectList> GetDataObjectsByInterval(ObjectTypeName objectTypeName,
            DateTime intervalStartTime,
            DateTime intervalEndTime,
            string orderByField, TeamFilter teamFilter, IQueryFilter filter = null);

        /// <summary>
        /// The three paging-related overloads differ in what they accept: a query with a search
        /// term, the same plus page and entriesPerPage, or paging alone. Only the first two expose
        /// includeUncommittedRecords, which defaults to false.
        /// </summary>
        Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, Query query, string searchTerm, bool includeUncommittedRecords = false);

        Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, Query query, string searchTerm, int page, int entriesPerPage, bool includeUncommittedRecords = false);

        Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, int page, int entriesPerPage);

        /// <summary>
        /// Selects by an explicit set of record GUIDs, with no query, search term or paging.
        /// </summary>
        Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, IEnumerable<GUID> recordGuids);

        Task<IDataObjectList> GetAvailableProducts(string searchTerm, Query query, int page, int entriesPerPage);

        /// <summary>
        /// The only synchronous member. Its ObjectTypeName results match the
        /// dependentDataObjectTypeName parameter of the next two calls.
        /// </summary>
        IReadOnlyCollection<ObjectTypeName> GetDependentTypes(ObjectTypeName parentObjectTypeName);
        /// <summary>
        /// default(CancellationToken?) is null, so callers may omit the token entirely.
        /// </summary>
        Task<IDataObjectList> GetDependentDataObjects(ObjectTypeName parentObjectTypeName, GUID parentGuid, ObjectTypeName dependentDataObjectTypeName, CancellationToken? cancellationToken = default(CancellationToken?));
        /// <summary>
        /// Takes the parent's ETag as a string alongside its type and GUID. It has no cancellation
        /// parameter.
        /// </summary>
        Task SaveDependentDataObjects(ObjectTypeName parentObjectTypeName, GUID parentGuid, string parentETag, ObjectTypeName dependentDataObjectTypeName, IDataObjectList dependentObjects);

        /// <summary>
        /// limit is nullable, and cancellationToken has no default here. Callers must pass both
        /// explicitly, even as null.
        /// </summary>
        Task<IDataObjectList> GetRecentlyUsedDataObjectList(ObjectTypeName objectTypeName, Query query, int? limit,
            CancellationToken? cancellationToken);

        Task<DataObjectFileInfoList> GetFileInfoList(ObjectTypeName objectTypeName, GUID gguid);
        Task StoreFileInfoList(ObjectTypeName objectTypeName, GUID gguid, DataObjectFileInfoList fileInfoList);

        /// <summary>
        /// Without extra arguments it requests page 1 with 100 entries per page, with no search
        /// term or ordering.
        /// </summary>
        Task<DataObjectList> GetDossier(
            ObjectTypeName objectTypeName,
            GUID gguid,
            IEnumerable<ObjectTypeName> selectedObjectTypeNames,
            string searchTerm = null,
            IEnumerable<IQueryOrdering> orderBy = null,
            int page = 1,
            int entriesPerPage = 100);

        /// <summary>
        /// Single-source overload. It is the only one offering needsLinkAttributes, which defaults
        /// to false.
        /// </summary>
        Task<IDataObjectList> GetLinkedDataObjects(
            ObjectTypeName sourceObjectTypeName,
            GUID sourceGuid,
            ObjectTypeName targetObjectTypeName,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions,
            Query query,
            bool includeUncommittedRecords = false,
            bool needsLinkAttributes = false
            );

        /// <summary>
        /// Batch overload taking several source GUIDs of one type. It keeps
        /// includeUncommittedRecords but has no needsLinkAttributes.
        /// </summary>
        Task<IDataObjectList> GetLinkedDataObjects(
            ObjectTypeName sourceObjectTypeName,
            IReadOnlyCollection<GUID> sourceGuids,
            ObjectTypeName targetObjectTypeName,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions,
            Query query,
            bool includeUncommittedRecords = false
       );

        Task UpdateDirtySearchTableRows();

        Task UpdateDataObjectList(DataObjectList dataObjectList, int? maxJournalIdOfList = null);

        Task RemoveDataObject(GUID gguid, ObjectTypeName objectTypeName);
        Task RemoveDataObjects(IEnumerable<DataObjectTag> dataObjectTags);
        /// <summary>
        /// dependentDataObjects maps each dependent type to its list and defaults to null.
        /// forceOverwriteExistingChanges defaults to false.
        /// </summary>
        Task RefreshDataObject(IDataObject dataObject, IReadOnlyDictionary<ObjectTypeName, IDataObjectList> dependentDataObjects = null, bool forceOverwriteExistingChanges = false);
        Task ClearChangesForAcknowledged(IList<DataObjectTag> tags);

        Task<DataObjectList> GetFavorites(ObjectTypeName objectTypeName, Query query = null);
        Task<FavorizationState> GetFavorizationState(ObjectTypeName objectTypeName, GUID gguid);
        Task<IDictionary<GUID, FavorizationState>> GetStateOfDataObjectFavorites(ObjectTypeName objectTypeName);
        Task SetDataObjectFavorizationInProgress(IDataObject dataObject);

        /// <summary>
        /// The pending-upload members are keyed by type, GUID and a string fileId, and return
        /// OpenSync.Database.Model.OpenSyncFileInfo records.
        /// </summary>
        Task StoreFileInfoForPendingUpload(ObjectTypeName objectTypeName, GUID gguid, string fileId, string extension);
        Task<IEnumerable<OpenSync.Database.Model.OpenSyncFileInfo>> GetFileInfoListForPendingUploads();
        Task<OpenSync.Database.Model.OpenSyncFileInfo> GetFileInfoForPendingUpload(ObjectTypeName objectTypeName, GUID gguid, string fileId);
        Task RemoveFileInfos(IEnumerable<DataObjectTag> dataObjectTags);
        Task RemoveFileInfo(ObjectTypeName objectTypeName, GUID gguid);
    }
}
