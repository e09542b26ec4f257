/*
 * Implements IBackend by handing every call to the inner backend stored in the readonly
 * CombinedBackend field. The protected constructor sets that field, so it must run before any
 * member is used, and the field is the only state the class keeps. Most members are
 * expression-bodied and return the inner backend's task object directly. A few are async and await
 * the inner call with ConfigureAwait(false). In this file seven members are virtual, so a derived
 * decorator can add behaviour around them: CheckLogin, GetViewList, GetViewContent,
 * GetDataObjectList, GetDataObject, ReloadDataObject and SmartSearch. Optional parameters follow
 * C# rules: the defaults declared here, such as page 1 and 100 entries per page, apply only when a
 * caller holds the decorator type, while a caller holding the interface gets the interface's own
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Data;
using VelreRa.Extensions;
using VelreRa.Storage;
using LorleRix.Backend;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Maps;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
    /// <summary>
    /// Contains all public methods from the IBackend interfaces.
    /// </summary>
    public abstract partial class CombinedBackendDecorator : IBackend
    {
        /// <summary>
        /// Every forwarding member calls through this field, so it has to hold a working backend.
        /// The constructor stores it as given without any check, which means a null value only
        /// surfaces as an exception on the first forwarded call.
        /// </summary>
        protected readonly IBackend CombinedBackend;

        /// <summary>
        /// Derived decorators supply the inner backend, and they can override the virtual members
        /// (CheckLogin, GetViewList, GetViewContent, GetDataObjectList, GetDataObject,
        /// ReloadDataObject, SmartSearch) to add behaviour. Every other member always forwards
        /// unchanged.
        /// </summary>
        protected CombinedBackendDecorator(IBackend combinedBackend)
        {
            // The field is assigned once and is readonly, so the wrapped backend cannot be swapped
            // for the lifetime of the decorator.
            this.CombinedBackend = combinedBackend;
        }
        #region ICommonBackend

        /// <inheritdoc />
        public virtual Task CheckLogin(CancellationToken? cancellationToken = null) => this.CombinedBackend.CheckLogin(cancellationToken);
        #endregion

        #region IMetadataBackend

        /// <inheritdoc />
        public Task<DataObjectDescription> GetDescription(ObjectTypeName objectType, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetDescription(objectType, cancellationToken);

        /// <inheritdoc />
        public Task<Schema> GetSchema(ObjectTypeName objectTypeName, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetSchema(objectTypeName, cancellationToken);

        /// <inheritdoc />
        public Task<ObjectTypeMetadataCollection> GetMetadata(IEnumerable<ObjectTypeName> objectTypeNames, string cachedEtag = null, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetMetadata(objectTypeNames, cachedEtag, cancellationToken);

        /// <inheritdoc />
        public Task<SyncInfo> GetSyncInfo(ObjectTypeName objectTypeName, string cachedEtag = null, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetSyncInfo(objectTypeName, cachedEtag, cancellationToken);

        #endregion

        #region IAddressBackend

        /// <inheritdoc />
        public Task<AddressImportResult> ImportContacts(ICrossPlatformFile mappingsFile, ICrossPlatformFile contactsCsvFile, string keyword, bool createPrivateRecords, bool createPublicRecords, IReadOnlyCollection<int> usersWithFullAccess, CancellationToken? cancellationToken = null) => this.CombinedBackend.ImportContacts(mappingsFile, contactsCsvFile, keyword, createPrivateRecords, createPublicRecords, usersWithFullAccess, cancellationToken);

        #endregion

        #region IAuthenticationBackend     

        /// <inheritdoc />
        public Task<System.IO.Stream> GetLoginImage(string name) => this.CombinedBackend.GetLoginImage(name);

        #endregion

        #region IDossierBackend

        /// <inheritdoc />
        public Task<DataObjectList> GetCollectionDossier(GUID gguid, bool includeCorporateDossier, IEnumerable<ObjectTypeName> objectTypes = null, string searchTerm = null, int page = 1, int entriesPerPage = 100, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetCollectionDossier(gguid, includeCorporateDossier, objectTypes, searchTerm, page, entriesPerPage, cancellationToken);
        
        #endregion

        #region IFreeBusyBackend

        /// <inheritdoc />
        public Task<ConflictingItemsDictionary> ExecuteFreeBusySearch(DateTime startTime, DateTime endTime, IEnumerable<GUID> permissionOwnerGuids, IEnumerable<ObjectTypeName> objectTypeNamesToSearch, IEnumerable<DataObjectTag> excludedObjects, CancellationToken? cancellationToken = null) => this.CombinedBackend.ExecuteFreeBusySearch(startTime, endTime, permissionOwnerGuids, objectTypeNamesToSearch, excludedObjects, cancellationToken);

        /// <inheritdoc />
        public Task<DataObjectList> GetConflictingAppointments(DateTime startTime, DateTime endTime, IEnumerable<int> permissionOwnerIds, GUID excludedAppointmentGuid, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetConflictingAppointments(startTime, endTime, permissionOwnerIds, excludedAppointmentGuid, cancellationToken);        
        #endregion

        #region IGeocodingBackend

        /// <inheritdoc />
        public Task<MapViewSession> InitializeMapViewSession(MapViewSessionParameters mapViewSessionParameters) => this.CombinedBackend.InitializeMapViewSession(mapViewSessionParameters);

        /// <inheritdoc />
        public Task<MapViewSession> CloseMapViewSession(MapViewSession mapViewSession) => this.CombinedBackend.CloseMapViewSession(mapViewSession);

        #endregion

        #region IGeoTileSessionBackend

        /// <inheritdoc />
        public Task<GeoSessionDataList> OpenInitializeMapViewSession(string viewId, int? clusterLevel = null, CancellationToken? cancellationToken = null) => this.CombinedBackend.OpenInitializeMapViewSession(viewId, clusterLevel, cancellationToken);

        /// <inheritdoc />
        public Task<GeoSessionDataList> GetContactsInArea(string sessionId, double topLeftLatitude, double bottomRightLatitude, double topLeftLongitude, double bottomRightLongitude, int? zoomLevel = null, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetContactsInArea(sessionId, topLeftLatitude, bottomRightLatitude, topLeftLongitude, bottomRightLongitude, zoomLevel, cancellationToken);

        /// <inheritdoc />
        public Task<ContactsInGeoTileList> GetContactsInGeoTile(string sessionId, string geoTileId, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetContactsInGeoTile(sessionId, geoTileId, cancellationToken);

        /// <inheritdoc />
        public Task<ContactsInGeoTileList> GetProximityContacts(string sessionId, double? searchCenterLatitude = null, double? searchCenterLongitude = null, double? searchRadius = null, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetProximityContacts(sessionId, searchCenterLatitude, searchCenterLongitude, searchRadius, cancellationToken);
        #endregion

        #region IGreetingBackend

        /// <inheritdoc />
        public Task<GuessedGender> GuessGender(string christianName, CancellationToken? cancellationToken) => this.CombinedBackend.GuessGender(christianName, cancellationToken);

        /// <inheritdoc />
        public Task<GuessedSalutation> GuessSalutation(IDataObject dataObject, CancellationToken? cancellationToken = null) => this.CombinedBackend.GuessSalutation(dataObject, cancellationToken);

        /// <inheritdoc />
        public Task<GuessedGenderAndSalutation> GuessGenderAndSalutation(string name, string christianName, string preferredLanguage, string gender, string namePrefix = null) => this.CombinedBackend.GuessGenderAndSalutation(name, christianName, preferredLanguage, gender, namePrefix);

        /// <inheritdoc />
        public Task<SalutationsCollection> GetSalutationsForCountry(string countryCode, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetSalutationsForCountry(countryCode, cancellationToken);

        #endregion

        #region IProductBackend

        /// <inheritdoc />
        public Task<DataObjectList> GetSuggestionRecords(string module, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetSuggestionRecords(module, cancellationToken);
        
        /// <inheritdoc />
        public Task<DataObjectList> GetProductVersions(GUID guid, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetProductVersions(guid, cancellationToken);

        /// <inheritdoc />
        public Task<DataObjectList> GetProductPrices(GUID productGuid, int page = 1, int entriesPerPage = 100, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetProductPrices(productGuid, page, entriesPerPage, cancellationToken);

        #endregion

        #region IReadAccessSyncBackend

        #region IDocumentSyncBackend

        /// <inheritdoc />
        public Task CheckoutDocument(GUID guid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null) => this.CombinedBackend.CheckoutDocument(guid, outputFile, cancellationToken);

        /// <inheritdoc />
        public async Task CheckinDocument(GUID documentGuid, string etag, ICrossPlatformFile fileToCheckin, string fileExtension, bool createNewVersion, CancellationToken? cancellationToken = null)
        {
            // Because this member is async, any exception raised while starting the inner call is
            // stored in the returned task instead of being thrown to the caller. That includes the
            // NullReferenceException from a null CombinedBackend. The expression-bodied members,
            // by contrast, throw such an exception synchronously. The etag, the file extension and
            // the createNewVersion flag reach the inner backend unchanged. ConfigureAwait(false)
            // stops the continuation from resuming on a captured synchronization context, and
            // nothing runs after the await.
            await this.CombinedBackend.CheckinDocument(documentGuid, etag, fileToCheckin, fileExtension, createNewVersion, cancellationToken).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task DiscardDocumentEdit(GUID documentGuid, CancellationToken? cancellationToken = default)
        {
            // The default value of a nullable CancellationToken is null, so a caller who omits the
            // token passes null, exactly as with the "= null" defaults on the other members. The
            // awaited task finishes only when the inner discard finishes. A failure or
            // cancellation in the inner backend therefore reaches the caller as a faulted or
            // canceled task from this method.
            await this.CombinedBackend.DiscardDocumentEdit(documentGuid, cancellationToken).ConfigureAwait(false);
        }

        #endregion
        #endregion

        #region ISearchBackend

        /// <inheritdoc/>
        public virtual Task<IViewObjectList> GetViewList(ObjectTypeName objectTypeName, int? entriesPerPage = null) => this.CombinedBackend.GetViewList(objectTypeName, entriesPerPage);

        /// <inheritdoc/>
        public Task<IViewObject> GetViewObject(ObjectTypeName objectTypeName, GUID gguid, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetViewObject(objectTypeName, gguid, cancellationToken);

        /// <inheritdoc/>
        public Task<IViewObjectList> GetCalendarViewList(CancellationToken? cancellationToken = null) => this.CombinedBackend.GetCalendarViewList(cancellationToken);

        /// <inheritdoc/>
        public Task<IViewObject> GetCalendarViewObject(GUID gguid, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetCalendarViewObject(gguid, cancellationToken);

        /// <inheritdoc/>
        public Task<IViewObjectList> GetMapViewList() => this.CombinedBackend.GetMapViewList();

        /// <inheritdoc/>
        public virtual Task<DataObjectList> GetViewContent(ObjectTypeName objectTypeName, GUID gguid, string searchTerm = null, IReadOnlyCollection<SmartTag> smartTags = null, IReadOnlyCollection<FieldName> fields = null, IEnumerable<IQueryOrdering> orderBy = null, int page = 1, int entriesPerPage = 100, bool includeDeactivatedContacts = false, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetViewContent(objectTypeName, gguid, searchTerm, smartTags, fields, orderBy, page, entriesPerPage, includeDeactivatedContacts, cancellationToken);
        
        #endregion

        #region IPublicHolidaysBackend

        /// <inheritdoc />
        public Task<PublicHolidayCollection> GetPublicHolidays(DateTime startInterval, DateTime endInterval, string cachedEtag = null, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetPublicHolidays(startInterval, endInterval, cachedEtag, cancellationToken);

        #endregion

        #region ISpecificBackend

        #region DataObjectService

        /// <inheritdoc />
        public virtual Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, Query query = null, string searchTerm = "", IReadOnlyCollection<SmartTag> smartTags = null, int page = 1, int entriesPerPage = 100, IReadOnlyCollection<FieldName> fields = null, bool excludePrivateForeignRecords = false, bool includeUncommittedRecords = false, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetDataObjectList(objectTypeName, query, searchTerm, smartTags, page, entriesPerPage, fields, excludePrivateForeignRecords, includeUncommittedRecords, cancellationToken);

        /// <inheritdoc />
        public Task<DataObjectTag> CreateDataObject(IDataObject dataObject, bool tagAsRecentlyUsed = false) => this.CombinedBackend.CreateDataObject(dataObject, tagAsRecentlyUsed);

        /// <inheritdoc />
        public Task<DataObjectTag> CreateSyncDataObject(IDataObject syncDataObject, bool tagAsRecentlyUsed = false) => this.CombinedBackend.CreateSyncDataObject(syncDataObject, tagAsRecentlyUsed);

        /// <inheritdoc />
        public Task<DataObjectTag> UpdateDataObject(IDataObject dataObject, bool tagAsRecentlyUsed = false) => this.CombinedBackend.UpdateDataObject(dataObject, tagAsRecentlyUsed);

        /// <inheritdoc />
        public Task<DataObjectTag> UpdateDependentDataObject(ObjectTypeName parentObjectTypeName, GUID parentGguid, IDataObject dataObject) => this.CombinedBackend.UpdateDependentDataObject(parentObjectTypeName, parentGguid, dataObject);
        #endregion

        #region ISyncDataObjectService

        /// <inheritdoc/>
        public Task<DataObjectTag> UpdateSyncDataObject(IDataObject syncDataObject, bool tagAsRecentlyUsed = false) => this.CombinedBackend.UpdateSyncDataObject(syncDataObject, tagAsRecentlyUsed);

        
        #endregion

        #region ISyncDataService

        /// <inheritdoc />
        public virtual Task<IDataObject> GetDataObject(ObjectTypeName objectTypeName, GUID gguid, bool tagAsRecentlyUsed = false, bool includeMaxJournalId = false, bool includeIsFavorite = false, IReadOnlyCollection<FieldName> fields = null, string cachedEtag = null, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetDataObject(objectTypeName, gguid, tagAsRecentlyUsed, includeMaxJournalId, includeIsFavorite, fields, cachedEtag, cancellationToken);

        /// <inheritdoc />
        public virtual Task<IDataObject> ReloadDataObject(ObjectTypeName objectTypeName, GUID gguid, bool tagAsRecentlyUsed = false, bool includeMaxJournalId = false, bool includeIsFavorite = false, CancellationToken? cancellationToken = null) => this.CombinedBackend.ReloadDataObject(objectTypeName, gguid, tagAsRecentlyUsed, includeMaxJournalId, includeIsFavorite, cancellationToken);

        /// <inheritdoc />
        public Task DeleteDataObject(IDataObject dataObject) => this.CombinedBackend.DeleteDataObject(dataObject);

        /// <inheritdoc />
        public Task MarkDataObjectAsRecentlyUsed(ObjectTypeName objectTypeName, GUID gguid, CancellationToken? cancellationToken = null) => this.CombinedBackend.MarkDataObjectAsRecentlyUsed(objectTypeName, gguid, cancellationToken);

        /// <inheritdoc />
        public Task UpdateFile(ObjectTypeName objectTypeName, GUID gguid, string etag, ICrossPlatformFile file, string fileExtension, CancellationToken? cancellationToken = null) => this.CombinedBackend.UpdateFile(objectTypeName, gguid, etag, file, fileExtension, cancellationToken);

        /// <inheritdoc />
        public async Task<BinaryResponse> GetFormattedFieldContent(ObjectTypeName objectTypeName, GUID guid, FieldName fieldName, CancellationToken? cancellationToken = null)
        {
            // The BinaryResponse produced by the inner backend is awaited and then returned as is,
            // with no copy made. The async state machine wraps it in a new task, so the caller
            // never receives the inner task object itself. Faults and cancellation are carried
            // over to this task. For example, if the inner task is canceled, awaiting this method
            // throws an OperationCanceledException.
            return await this.CombinedBackend.GetFormattedFieldContent(objectTypeName, guid, fieldName, cancellationToken).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task UpdateFormattedFieldContent(ObjectTypeName objectTypeName, GUID guid, FieldName fieldName, IStreamProvider contentStreamProvider, string etag, CancellationToken? cancellationToken = null)
        {
            // Only the stream provider is passed on, together with the etag, and this method
            // neither opens nor disposes anything from it. The awaited task completes when the
            // inner update completes. A caller must therefore keep whatever backs
            // contentStreamProvider usable until it awaits this task.
            await this.CombinedBackend.UpdateFormattedFieldContent(objectTypeName, guid, fieldName, contentStreamProvider, etag, cancellationToken).ConfigureAwait(false);
        }
        #endregion

        #region LinkService

        /// <summary>
        /// Retrieves a list of data objects which are marked as potential duplicates of the passed <param name="dataObject"></param> by the server duplicate detection process.
        /// </summary>
        /// <param name="dataObject">The data object for which the duplicated address candidates should be loaded.</param>
        /// <returns>Returns a <see cref="Task{DataObjectList}"/> instance, which represents the asynchronous operation.</returns>
        public Task<DataObjectList> GetDuplicatedAddressCandidates(IDataObject dataObject) => this.CombinedBackend.GetDuplicatedAddressCandidates(dataObject);

        /// <inheritdoc />
        public Task<IDataObject> GetLinkedDataObject(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName, LinkQueryDescription linkQueryDescription, bool considerUncommittedRecords = false, IReadOnlyCollection<FieldName> fields = null, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetLinkedDataObject(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescription, considerUncommittedRecords, fields, cancellationToken);

        #endregion

        #region IDocumentService

        /// <inheritdoc />
        public async Task DownloadDocument(GUID gguid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
        {
            // The download writes into outputFile through the inner backend, and this method does
            // nothing to the file before or after the call. The file's contents are only complete
            // once the returned task has been awaited successfully. If the inner call fails, the
            // exception surfaces from the await, and whatever was already written to outputFile
            // stays as the inner backend left it.
            await this.CombinedBackend.DownloadDocument(gguid, outputFile, cancellationToken).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task DownloadDataObjectFile(ObjectTypeName objectTypeName, GUID gguid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
        {
            // Unlike DownloadDocument, this call also needs the object type, so the same GUID can
            // refer to a file of any object type. All four arguments are forwarded unchanged, and
            // completion or failure of the inner download is reported through the awaited task.
            await this.CombinedBackend.DownloadDataObjectFile(objectTypeName, gguid, outputFile, cancellationToken).ConfigureAwait(false);
        }
        #endregion

        #region RecentlyUsedService

        /// <inheritdoc />
        public Task<IDataObjectList> GetRecentlyUsedDataObjectList(ObjectTypeName objectTypeName, IReadOnlyCollection<FieldName> fields = null, Query query = null, int? limit = null, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetRecentlyUsedDataObjectList(objectTypeName, fields, query, limit, cancellationToken);
        #endregion

        #region AutoNumberService
        
        /// <summary>
        /// Calls the <see cref="GenerateAutoNumber"/> service method to generate an auto number for the passed object type and field name.
        /// </summary>
        /// <param name="sourceObjectTypeName">The object type for which an auto number will be generated.</param>
        /// <param name="fieldName">The field name which holds the auto number.</param>
        /// <returns>Returns a <see cref="Task{AutoNumber}"/> instance, which represents the asynchronous operation.</returns>
        public Task<AutoNumber> GenerateAutoNumber(ObjectTypeName sourceObjectTypeName, FieldName fieldName, CancellationToken? cancellationToken = null) => this.CombinedBackend.GenerateAutoNumber(sourceObjectTypeName, fieldName, cancellationToken);
        #endregion

        #region RelationService

        /// <summary>
        /// Retrieves the dossier of a <param name="gguid">dossier</param> object filtered by the passed parameters that will be used as filter conditions, paging etc.
        /// </summary>
        /// <param name="objectTypeName">The object type of the dossier object.</param>
        /// <param name="gguid">The guid of the dossier object.</param>
        /// <param name="objectTypes">List of object types which should be taken into account.</param>
        /// <param name="searchTerm">Search text typed by the user (non formatted display).</param>
        /// <param name="orderBy">The fields on which should be sorted as defined in the QueryOrdering object.</param>
        /// <param name="page">The page number which should be loaded.</param>
        /// <param name="entriesPerPage">The amount of entries per page that should be loaded.</param>
        /// <returns>Returns a <see cref="Task{DataObjectList}"/> instance, which represents the asynchronous operation.</returns>
        public Task<DataObjectList> GetDossier(ObjectTypeName objectTypeName, GUID gguid, IEnumerable<ObjectTypeName> objectTypes = null, string searchTerm = null, IEnumerable<IQueryOrdering> orderBy = null, int page = 1, int entriesPerPage = 100, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetDossier(objectTypeName, gguid, objectTypes, searchTerm, orderBy, page, entriesPerPage, cancellationToken);
        #endregion

        #region LocationService

        /// <inheritdoc />
        public Task<DataObjectList> GetListForLocation(string sessionId, string tileId, string clusterCategory, string orderBy, bool includeDeactivatedContacts = false, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetListForLocation(sessionId, tileId, clusterCategory, orderBy, includeDeactivatedContacts, cancellationToken);
        #endregion

        #region LinkedDataObjectService

        /// <inheritdoc />
        public Task<DataObjectList> GetDataObjectsByInterval(ObjectTypeName objectTypeName, DateTime intervalStartTime, DateTime intervalEndTime, string orderByField, int limit = 100, IReadOnlyCollection<FieldName> fields = null, TeamFilter teamFilter = null, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetDataObjectsByInterval(objectTypeName, intervalStartTime, intervalEndTime, orderByField, limit, fields, teamFilter, cancellationToken);

        /// <inheritdoc />
        public Task<IDataObjectList> GetLinkedDataObjects(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null, Query query = null, string searchTerm = null, IReadOnlyCollection<SmartTag> smartTags = null, int page = 1, int entriesPerPage = 100, IReadOnlyCollection<FieldName> fields = null, bool needsLinkAttributes = false, bool excludePrivateForeignRecords = false, bool includeUncommittedRecords = false, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetLinkedDataObjects(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescriptions, query, searchTerm, smartTags, page, entriesPerPage, fields, needsLinkAttributes, excludePrivateForeignRecords, includeUncommittedRecords, cancellationToken);

        /// <inheritdoc />
        public Task<IDataObjectList> GetLinkedDataObjects(ObjectTypeName sourceObjectTypeName, IReadOnlyCollection<GUID> sourceGuids, ObjectTypeName targetObjectTypeName, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null, Query query = null, string searchTerm = null, IReadOnlyCollection<SmartTag> smartTags = null, int page = 1, int entriesPerPage = 100, IReadOnlyCollection<FieldName> fields = null, bool needsLinkAttributes = false, bool excludePrivateForeignRecords = false, bool includeUncommittedRecords = false, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetLinkedDataObjects(sourceObjectTypeName, sourceGuids, targetObjectTypeName, linkQueryDescriptions, query, searchTerm, smartTags, page, entriesPerPage, fields, needsLinkAttributes, excludePrivateForeignRecords, includeUncommittedRecords, cancellationToken);
        #endregion

        #region SmartSearchService

        /// <inheritdoc />
        public virtual Task<SmartSearchResult> SmartSearch(string searchTerm, IEnumerable<ObjectTypeName> objectTypeNames = null, int page = 1, int entriesPerPage = 50, CancellationToken? cancellationToken = null) => this.CombinedBackend.SmartSearch(searchTerm, objectTypeNames, page, entriesPerPage, cancellationToken);

        #endregion

        #region UserService

        /// <inheritdoc />
        public Task<CurrentUserObject> GetUserSelf(string cachedEtag = null, CancellationToken? cancellationToken = null) => this.CombinedBackend.GetUserSelf(cachedEtag, cancellationToken);

        /// <inheritdoc />
        public Task<BinaryResponse> GetUserImage(GUID guid, int? imageSize = null, CancellationToken? cancellationToken = null, string ifNoneMatchETag = null) => this.CombinedBackend.GetUserImage(guid, imageSize, cancellationToken, ifNoneMatchETag);
        #endregion

        #endregion
    }
}
