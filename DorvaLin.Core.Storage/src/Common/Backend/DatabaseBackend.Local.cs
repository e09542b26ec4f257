/*
 * Answers the shared and local backend members of DatabaseBackend from the on-device store instead
 * of a server. Most members first call CheckOfflineStatus, which throws OfflineNotEnabledException
 * while offline mode is off, and then pass the call to a database handler, the sales-list handler
 * or the local calculators. Several accept server-style arguments such as field lists, ETags,
 * image sizes or cancellation tokens that never reach the handler. Smart tag reads and saves and
 * auto number requests always throw, and smart tag filters are refused through RejectSmartTags.
 * File downloads share CopyOfflineFileAsync, which finds the stored record file and copies it out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using DorvaLin.Core.Storage.Files.Offline;
using VelreRa.Storage;
using LorleRix.Backend;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Synchronization;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
    /// <summary>
    /// The ICommonBackend and ILocalBackend members the other pieces hold under other names or
    /// not at all: each answers from the OpenSync database handlers or the offline record files.
    /// </summary>
    public partial class DatabaseBackend
    {
        #region ICommonBackend

        public Task CheckLogin(CancellationToken? cancellationToken = null)
        {
            // Without a server the local store has no login to check; it only answers while
            // offline mode is on.
            CheckOfflineStatus();
            return Task.CompletedTask;
        }

        /// <summary>
        /// tagAsRecentlyUsed is not passed on, so creating a record here never marks it as recently
        /// used.
        /// </summary>
        public async Task<DataObjectTag> CreateDataObject(IDataObject dataObject, bool tagAsRecentlyUsed = false)
        {
            CheckOfflineStatus();
            return await _dataObjectDatabaseHandler.CreateDataObject(dataObject);
        }

        /// <summary>
        /// Only the gguid, the type and tagAsRecentlyUsed reach the handler. The field list, cached
        /// ETag and token do not change the result, so the whole stored record comes back.
        /// </summary>
        public async Task<IDataObject> GetDataObject(ObjectTypeName objectTypeName, GUID gguid, bool tagAsRecentlyUsed = false, bool includeMaxJournalId = false,
            bool includeIsFavorite = false, IReadOnlyCollection<FieldName> fields = null, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            CheckOfflineStatus();
            return await _dataObjectDatabaseHandler.GetDataObject(gguid, objectTypeName, tagAsRecentlyUsed);
        }

        /// <summary>
        /// Makes the same handler call as GetDataObject, so a reload reads the stored copy again
        /// and never fetches a newer one.
        /// </summary>
        public async Task<IDataObject> ReloadDataObject(ObjectTypeName objectTypeName, GUID gguid, bool tagAsRecentlyUsed = false, bool includeMaxJournalId = false,
            bool includeIsFavorite = false, CancellationToken? cancellationToken = null)
        {
            CheckOfflineStatus();
            return await _dataObjectDatabaseHandler.GetDataObject(gguid, objectTypeName, tagAsRecentlyUsed);
        }

        /// <summary>
        /// The offline check still runs, inside UpdateDataObject; the parent type and gguid are not
        /// used.
        /// </summary>
        public async Task<DataObjectTag> UpdateDependentDataObject(ObjectTypeName parentObjectTypeName, GUID parentGguid, IDataObject dataObject)
        {
            // A dependent record is stored like any other; its parent reference is read from its
            // own fields when it is written.
            return await UpdateDataObject(dataObject, false);
        }

        public async Task DeleteDataObject(IDataObject dataObject)
        {
            CheckOfflineStatus();
            await _dataObjectDatabaseHandler.DeleteDataObject(dataObject);
        }

        public async Task MarkDataObjectAsRecentlyUsed(ObjectTypeName objectTypeName, GUID gguid, CancellationToken? cancellationToken = null)
        {
            CheckOfflineStatus();
            await _dataObjectDatabaseHandler.MarkDataObjectAsRecentlyUsed(objectTypeName, gguid);
        }

        /// <summary>
        /// The etag is not used. CreateFile stores the file under its fixed attachment id and
        /// records a pending upload, and it wraps any failure after the offline check in
        /// BackendException.
        /// </summary>
        public async Task UpdateFile(ObjectTypeName objectTypeName, GUID gguid, string etag, ICrossPlatformFile file, string fileExtension,
            CancellationToken? cancellationToken = null)
        {
            await CreateFile(objectTypeName, gguid, file, fileExtension);
        }

        /// <summary>
        /// The handler receives no limit, so the list is cut here. For example, 250 matches with
        /// limit 100 keep the first 100 in the handler's order, and a limit of 0 gives an empty
        /// list.
        /// </summary>
        public async Task<DataObjectList> GetDataObjectsByInterval(ObjectTypeName objectTypeName, DateTime intervalStartTime, DateTime intervalEndTime, string orderByField,
            int limit = 100, IReadOnlyCollection<FieldName> fields = null, TeamFilter teamFilter = null, CancellationToken? cancellationToken = null)
        {
            CheckOfflineStatus();
            var dataObjects = await _dataObjectDatabaseHandler.GetDataObjectsByInterval(objectTypeName, intervalStartTime, intervalEndTime, orderByField, teamFilter);
            return new DataObjectList(dataObjects.Objects.Take(limit));
        }

        /// <summary>
        /// Smart tags are checked after the offline check, so with offline mode off
        /// OfflineNotEnabledException wins over a smart tag error.
        /// </summary>
        public async Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, Query query = null, string searchTerm = "", IReadOnlyCollection<SmartTag> smartTags = null,
            int page = 1, int entriesPerPage = 100, IReadOnlyCollection<FieldName> fields = null, bool excludePrivateForeignRecords = false,
            bool includeUncommittedRecords = false, CancellationToken? cancellationToken = null)
        {
            CheckOfflineStatus();
            RejectSmartTags(smartTags);
            return await _dataObjectDatabaseHandler.GetDataObjectList(objectTypeName, query, searchTerm, page, entriesPerPage, includeUncommittedRecords);
        }

        /// <summary>
        /// Every document uses the one document file id, so each document has at most one stored
        /// file.
        /// </summary>
        public async Task DownloadDocument(GUID gguid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
        {
            await CopyOfflineFileAsync(ObjectTypeNames.Document, gguid, OfflineRecordFileIds.DocumentFileId, outputFile);
        }

        public async Task<BinaryResponse> GetEmailBody(GUID emailGguid, CancellationToken? cancellationToken = null)
        {
            return await GetEmailAsBinaryResponse(emailGguid);
        }

        public async Task<DataObjectFileInfoList> GetEmailAttachmentInformation(GUID guid, CancellationToken? cancellationToken = null)
        {
            return await GetFileInfoListForEmail(guid);
        }

        /// <summary>
        /// The attachment id from the caller is used as the offline file id, so it must match the
        /// id the file was stored under.
        /// </summary>
        public async Task DownloadEmailAttachment(GUID guid, string id, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
        {
            await CopyOfflineFileAsync(ObjectTypeNames.EMail, guid, id, outputFile);
        }

        /// <summary>
        /// maxWidth and maxHeight are not used. The stored image is copied at its stored size,
        /// always under the product image file id, whatever the object type.
        /// </summary>
        public async Task DownloadDataObjectImage(ObjectTypeName objectTypeName, GUID guid, ICrossPlatformFile outputFile, int? maxWidth = null, int? maxHeight = null,
            CancellationToken? cancellationToken = null)
        {
            await CopyOfflineFileAsync(objectTypeName, guid, OfflineRecordFileIds.ProductImageFileId, outputFile);
        }

        /// <summary>
        /// Throws for every call, before any offline check.
        /// </summary>
        public Task<SmartTagList> GetDataObjectSmartTags(ObjectTypeName objectTypeName, GUID gguid, SmartTagType? type = null, string source = null, string cachedEtag = null,
            CancellationToken? cancellationToken = null)
        {
            throw new OfflineNotSupportedException("SmartTags are not available offline.");
        }

        /// <summary>
        /// Throws for every call, so no smart user tag changes are saved locally.
        /// </summary>
        public Task SaveDataObjectSmartUserTags(ObjectTypeName objectTypeName, GUID gguid, IReadOnlyCollection<string> addedTags, IReadOnlyCollection<string> removedTags,
            CancellationToken? cancellationToken = null)
        {
            throw new SavingSmartTagsNotPossibleException();
        }

        public async Task<LinkObjectList> GetLinks(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName, LinkQueryDescription linkQueryDescription,
            CancellationToken? cancellationToken = null)
        {
            CheckOfflineStatus();
            // The handler takes a collection of descriptions. A null description is passed as
            // null, and a single one is wrapped in a one-element array.
            var links = await _linkDatabaseHandler.LoadLinks(sourceObjectTypeName, sourceGuid, targetObjectTypeName,
                linkQueryDescription == null ? null : new[] { linkQueryDescription });
            return new LinkObjectList(links);
        }

        public async Task SaveLinks(IReadOnlyCollection<LinkObject> linksToCreate, IReadOnlyCollection<LinkObject> linksToDelete, CancellationToken? cancellationToken = null)
        {
            CheckOfflineStatus();
            await _linkDatabaseHandler.SaveLinks(linksToCreate, linksToDelete);
        }

        /// <summary>
        /// The field list and token are dropped, and considerUncommittedRecords controls whether
        /// records not yet synced can be returned.
        /// </summary>
        public async Task<IDataObject> GetLinkedDataObject(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName,
            LinkQueryDescription linkQueryDescription, bool considerUncommittedRecords = false, IReadOnlyCollection<FieldName> fields = null,
            CancellationToken? cancellationToken = null)
        {
            return await QueryLinkedDataObject(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescription, considerUncommittedRecords);
        }

        public async Task<IDataObjectList> GetLinkedDataObjects(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null, Query query = null, string searchTerm = null, IReadOnlyCollection<SmartTag> smartTags = null,
            int page = 1, int entriesPerPage = 100, IReadOnlyCollection<FieldName> fields = null, bool needsLinkAttributes = false,
            bool excludePrivateForeignRecords = false, bool includeUncommittedRecords = false, CancellationToken? cancellationToken = null)
        {
            // The smart tags are passed on rather than refused here. The search term, page, page
            // size and field list are not used on this path.
            return await QueryLinkedDataObjects(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescriptions, query, includeUncommittedRecords,
                needsLinkAttributes, smartTags);
        }

        /// <summary>
        /// This overload for several sources checks offline status and smart tags itself. The
        /// search term, paging and needsLinkAttributes do not reach the handler.
        /// </summary>
        public async Task<IDataObjectList> GetLinkedDataObjects(ObjectTypeName sourceObjectTypeName, IReadOnlyCollection<GUID> sourceGuids, ObjectTypeName targetObjectTypeName,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null, Query query = null, string searchTerm = null, IReadOnlyCollection<SmartTag> smartTags = null,
            int page = 1, int entriesPerPage = 100, IReadOnlyCollection<FieldName> fields = null, bool needsLinkAttributes = false,
            bool excludePrivateForeignRecords = false, bool includeUncommittedRecords = false, CancellationToken? cancellationToken = null)
        {
            CheckOfflineStatus();
            RejectSmartTags(smartTags);
            return await _dataObjectDatabaseHandler.GetLinkedDataObjects(sourceObjectTypeName, sourceGuids, targetObjectTypeName, linkQueryDescriptions, query,
                includeUncommittedRecords);
        }

        /// <summary>
        /// linkHierarchyId is not passed on, so the hierarchy is chosen by the object type and
        /// gguid alone.
        /// </summary>
        public async Task<HierarchicalLinkParentList> GetLinkHierarchy(ObjectTypeName objectTypeName, GUID guid, string linkHierarchyId, CancellationToken? cancellationToken = null)
        {
            return await LoadLinkHierarchy(objectTypeName, guid);
        }

        public async Task<IDataObjectList> GetRecentlyUsedDataObjectList(ObjectTypeName objectTypeName, IReadOnlyCollection<FieldName> fields = null, Query query = null,
            int? limit = null, CancellationToken? cancellationToken = null)
        {
            CheckOfflineStatus();
            // Unlike most calls here, the cancellation token is passed through to the handler.
            return await _dataObjectDatabaseHandler.GetRecentlyUsedDataObjectList(objectTypeName, query, limit, cancellationToken);
        }

        /// <summary>
        /// Throws for every call, so callers must handle the missing number while offline.
        /// </summary>
        public Task<AutoNumber> GenerateAutoNumber(ObjectTypeName sourceObjectTypeName, FieldName fieldName, CancellationToken? cancellationToken = null)
        {
            throw new OfflineNotSupportedException("Auto numbers are generated by the server.");
        }

        public async Task<IDataObjectList> RecalculateOpportunityPositions(IDataObjectList opportunityPositions, decimal newValue, FieldName changedField, GUID addressGuid,
            CancellationToken? cancellationToken = null)
        {
            CheckOfflineStatus();
            // The recalculation runs against local data through the sales-list handler, and the
            // token is passed on.
            return await _salesListDatabaseHandler.RecalculateOpportunityPositions(opportunityPositions, newValue, changedField, addressGuid, cancellationToken);
        }

        public async Task<DataObjectList> GetDossier(ObjectTypeName objectTypeName, GUID gguid, IEnumerable<ObjectTypeName> objectTypes = null, string searchTerm = null,
            IEnumerable<IQueryOrdering> orderBy = null, int page = 1, int entriesPerPage = 100, CancellationToken? cancellationToken = null)
        {
            // Passes every argument except the cancellation token to the GetDossier overload that
            // takes none.
            return await GetDossier(objectTypeName, gguid, objectTypes, searchTerm, orderBy, page, entriesPerPage);
        }

        public async Task<IViewObjectList> GetViewList(ObjectTypeName objectTypeName, int? entriesPerPage = null)
        {
            CheckOfflineStatus();
            // entriesPerPage is not used, so the handler returns the whole local view list for the
            // type.
            return await _viewObjectDatabaseHandler.GetViewList(objectTypeName);
        }

        public async Task<IViewObject> GetViewObject(ObjectTypeName objectTypeName, GUID gguid, CancellationToken? cancellationToken = null)
        {
            CheckOfflineStatus();
            return await _viewObjectDatabaseHandler.GetViewObject(objectTypeName, gguid);
        }

        public async Task<DataObjectList> GetViewContent(ObjectTypeName objectTypeName, GUID gguid, string searchTerm = null, IReadOnlyCollection<SmartTag> smartTags = null,
            IReadOnlyCollection<FieldName> fields = null, IEnumerable<IQueryOrdering> orderBy = null, int page = 1, int entriesPerPage = 100,
            bool includeDeactivatedContacts = false, CancellationToken? cancellationToken = null)
        {
            // Smart tags are refused before the content is read. The field list, ordering and the
            // deactivated-contacts flag are not passed on.
            RejectSmartTags(smartTags);
            return await GetDataObjects(objectTypeName, gguid, searchTerm, page, entriesPerPage);
        }

        public async Task SaveDependentDataObjects(ObjectTypeName parentObjectTypeName, GUID parentGuid, string parentETag, ObjectTypeName dependentDataObjectTypeName,
            IDataObjectList dependentObjects, CancellationToken? cancellationToken = null)
        {
            CheckOfflineStatus();
            await _dataObjectDatabaseHandler.SaveDependentDataObjects(parentObjectTypeName, parentGuid, parentETag, dependentDataObjectTypeName, dependentObjects);
        }

        public async Task<IDataObjectList> GetAvailableProducts(string searchTerm = "", Query query = null, int page = 1, int entriesPerPage = 100,
            CancellationToken? cancellationToken = null)
        {
            CheckOfflineStatus();
            // The search term, query and paging go to the handler unchanged.
            return await _dataObjectDatabaseHandler.GetAvailableProducts(searchTerm, query, page, entriesPerPage);
        }

        public async Task<CalendarDuration> GetCalendarDuration(DateTime startDate, DateTime endDate, CancellationToken? cancellationToken = null)
        {
            CheckOfflineStatus();
            // The duration is worked out on the device, and only its TotalDays value goes into the
            // returned CalendarDuration.
            var duration = await _localCalculators.CalendarDurations.CalculateAsync(startDate, endDate);
            return new CalendarDuration(duration.TotalDays);
        }

        #endregion

        #region ILocalBackend

        /// <summary>
        /// There is no offline check in this method, so clearing can run while offline mode is off.
        /// The reset runs first, and if it throws, the files are left in place.
        /// </summary>
        public async Task ClearOfflineData()
        {
            // All OpenSync handlers share one database, so one reset clears records, views, links
            // and sync state; the record files go with it.
            await _dataObjectDatabaseHandler.ResetDatabase();
            await _offlineFileRepository.RemoveAllOfflineFilesAsync();
        }

        public IReadOnlyCollection<ObjectTypeName> GetDependentTypes(ObjectTypeName objectTypeName)
        {
            return _dataObjectDatabaseHandler.GetDependentTypes(objectTypeName);
        }

        /// <summary>
        /// Pages default to 50 entries here rather than 100. The handler overload used takes no
        /// query or search term, so this lists every stored record of the type.
        /// </summary>
        public async Task<DataObjectList> GetLocalDataObjects(ObjectTypeName objectTypeName, int page = 1, int entriesPerPage = 50)
        {
            CheckOfflineStatus();
            return await _dataObjectDatabaseHandler.GetDataObjectList(objectTypeName, page, entriesPerPage);
        }

        /// <summary>
        /// StoreDataObject adds the offline check before the handler's StoreCreatedDataObject call.
        /// </summary>
        public async Task StoreCreatedDataObject(IDataObject dataObject, GUID gguid)
        {
            await StoreDataObject(dataObject, gguid);
        }

        /// <summary>
        /// The parent type and gguid are not used; the object is stored as a plain update, after
        /// the offline check.
        /// </summary>
        public async Task StoreUpdatedDependentDataObject(ObjectTypeName parentObjectTypeName, GUID parentGguid, IDataObject dataObject)
        {
            await StoreUpdatedDataObject(dataObject);
        }

        /// <summary>
        /// Like the other ILocalBackend members below, except the few that reach a store path, this
        /// method makes no offline check itself.
        /// </summary>
        public async Task RemoveDataObject(ObjectTypeName objectTypeName, GUID guid)
        {
            await _dataObjectDatabaseHandler.RemoveDataObject(guid, objectTypeName);
        }

        /// <summary>
        /// forceOverwriteExistingChanges goes to the handler, which decides whether local unsynced
        /// edits survive the refresh.
        /// </summary>
        public async Task RefreshDataObject(IDataObject dataObject, IReadOnlyDictionary<ObjectTypeName, IDataObjectList> dependentDataObjects = null,
            bool forceOverwriteExistingChanges = false)
        {
            await _dataObjectDatabaseHandler.RefreshDataObject(dataObject, dependentDataObjects, forceOverwriteExistingChanges);
        }

        public async Task<bool> HasPendingChanges()
        {
            return await _syncDatabaseHandler.HasPendingChanges();
        }

        public async Task<bool> IsDataObjectCreatePending(ObjectTypeName objectTypeName, GUID gguid)
        {
            return await _syncDatabaseHandler.IsDataObjectCreatePending(objectTypeName, gguid);
        }

        public async Task<FavorizationState> GetDataObjectFavorizationState(ObjectTypeName objectTypeName, GUID gguid)
        {
            return await _dataObjectDatabaseHandler.GetFavorizationState(objectTypeName, gguid);
        }

        public async Task<DataObjectList> GetFavoriteDataObjects(ObjectTypeName objectTypeName, Query query = null)
        {
            return await GetFavorites(objectTypeName, query);
        }

        public async Task<IDictionary<GUID, FavorizationState>> GetFavoriteDataRecordGuids(ObjectTypeName objectTypeName)
        {
            return await GetStateOfDataObjectFavorites(objectTypeName);
        }

        public async Task<IDictionary<GUID, FavorizationState>> GetFavoriteViewGuidStatePairs(ObjectTypeName objectTypeName)
        {
            return await GetStateOfViewFavorites(objectTypeName);
        }

        public async Task SetDataObjectFavorizationInProgress(IDataObject dataObject)
        {
            await _dataObjectDatabaseHandler.SetDataObjectFavorizationInProgress(dataObject);
        }

        /// <summary>
        /// A null lookup result returns false without calling ExistsAsync. A file entry that exists
        /// in the repository but not on disk also gives false.
        /// </summary>
        public async Task<bool> HasOfflineFile(ObjectTypeName objectTypeName, GUID gguid, string fileId)
        {
            var file = GetOfflineFile(objectTypeName, gguid, fileId);
            return file != null && await file.ExistsAsync();
        }

        public ICrossPlatformFile GetOfflineFile(ObjectTypeName objectTypeName, GUID gguid, string fileId)
        {
            return _offlineFileRepository.RecordFiles.GetOfflineFile(objectTypeName, gguid, fileId);
        }

        public async Task RemoveOfflineFiles(ObjectTypeName objectTypeName, GUID gguid)
        {
            await _offlineFileRepository.RecordFiles.RemoveOfflineFilesAsync(objectTypeName, gguid);
        }

        /// <summary>
        /// True when the handler returns any pending-upload info for the file id, such as the entry
        /// CreateFile records.
        /// </summary>
        public async Task<bool> HasPendingFileUpdate(ObjectTypeName objectTypeName, GUID gguid, string fileId)
        {
            return await _dataObjectDatabaseHandler.GetFileInfoForPendingUpload(objectTypeName, gguid, fileId) != null;
        }

        /// <summary>
        /// Goes through UpdateViewObject, which runs the offline check first.
        /// </summary>
        public async Task UpdateView(IViewObject viewObject)
        {
            await UpdateViewObject(viewObject);
        }

        public async Task<int> GetOfflineViewCount()
        {
            return await _viewObjectDatabaseHandler.GetOfflineViewCount();
        }

        public async Task<FavorizationState> GetViewFavorizationState(ObjectTypeName objectTypeName, GUID viewGuid)
        {
            return await _viewObjectDatabaseHandler.GetViewFavorizationState(objectTypeName, viewGuid);
        }

        public async Task SetViewFavorizationState(ObjectTypeName objectTypeName, GUID guid, FavorizationState favorizationState)
        {
            await _viewObjectDatabaseHandler.SetViewFavorizationState(objectTypeName, guid, favorizationState);
        }

        public async Task<ISyncConfiguration> GetSyncConfiguration()
        {
            return await _syncDatabaseHandler.GetSyncConfiguration();
        }

        #endregion

        /// <summary>
        /// A null or empty collection passes. A single tag is enough to throw, and the smart tag
        /// contents are never read.
        /// </summary>
        private static void RejectSmartTags(IReadOnlyCollection<SmartTag> smartTags)
        {
            if (smartTags != null && smartTags.Any())
            {
                throw new OfflineNotSupportedException("SmartTag filters are not supported offline.");
            }
        }

        /// <summary>
        /// The offline check runs before the lookup, so with offline mode off
        /// OfflineNotEnabledException is thrown even for files that exist. It follows the same
        /// not-found rule as OpenOfflineFileAsync but copies the file into outputFile instead of
        /// returning a stream.
        /// </summary>
        private async Task CopyOfflineFileAsync(ObjectTypeName objectTypeName, GUID gguid, string fileId, ICrossPlatformFile outputFile)
        {
            CheckOfflineStatus();
            var file = GetOfflineFile(objectTypeName, gguid, fileId);
            // Both a missing repository entry and an entry whose file is not on disk give the same
            // OfflineNotFoundException.
            if (file == null || !await file.ExistsAsync())
            {
                throw new OfflineNotFoundException();
            }

            await file.CopyToAsync(outputFile);
        }
    }
}
