/*
 * Exposes the Xrm REST operations of the online backend through short public methods, on top of
 * the rest-call plumbing inherited from RestBackend. The constructor stores the querying, feature
 * and date collaborators in readonly fields, which the other partial files read, for example
 * ServerFeatureSet for endpoint checks and SmartTagFilterSerializer for view content calls. Most
 * public methods here hold no logic of their own: they either hand off to an Async counterpart or
 * wrap one rest call in RunCallWithResultAsync and await it. The remaining members are abstract,
 * so each concrete backend decides how those requests are built and read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Maps;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Tagging;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Rest.Calls;
using LorleRix.Backend.Services.Querying;
using LorleRix.Backend.Services.Querying.SqlBuilder;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.Backend.Services.Querying.Modifiers;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Dates;
using LorleRix.Backend.Session;
using LorleRix.Backend.Exceptions;
using System.Threading;
using VelreRa.Storage;
using VelreRa;
using System.Net.Http;
using VelreRa.Extensions;
using Newtonsoft.Json;

namespace LorleRix.Backend
{
    public abstract partial class OnlineBackendBase :
        RestBackend<IOnlineBackend>,
        IOnlineBackend
    {
        /// <summary>
        /// General query builder factory that can be used to create a new sql query builder
        /// </summary>
        protected readonly ISqlQueryBuilderFactory SqlQueryBuilderFactory;

        /// <summary>
        /// Team filter query serializer that appends to a query its [filter] part in the rest query string
        /// </summary>
        protected readonly ITeamFilterSerializer TeamFilterSerializer;

        /// <summary>
        /// Query filter serializer that appends to a query its [filter] part in the rest query string
        /// </summary>
        protected readonly IQueryFilterSerializer QueryFilterSerializer;


        /// <summary>
        /// Query modifier service for a query before serializing it to the [filter] part in the rest query string
        /// </summary>
        protected readonly IQueryModifierService QueryModifierService;


        /// <summary>
        /// Server feature set for accessing the available server features
        /// </summary>
        protected readonly IServerFeatureSet ServerFeatureSet;

        /// <summary>
        /// Serializer for smart tag query filters that appends to a query its [filter] part in the rest query string
        /// </summary>
        protected readonly ISmartTagFilterSerializer SmartTagFilterSerializer;

        /// <summary>
        /// Helper to handle iso8601 date and datetime parameters depending on the backend version
        /// </summary>
        protected readonly IBackendDateTimeHandler BackendDateTimeHandler;


        /// <summary>
        /// Every request built from ClientRestResourceUris in this class resolves against the Xrm
        /// REST API selected here.
        /// </summary>
        protected override RestApi RestApi => RestApi.Xrm;

        /// <summary>
        /// All collaborators are held for the lifetime of the backend and are never reassigned; the
        /// constructor does not check them for null, so a null argument only fails when the first
        /// method that uses it is called.
        /// </summary>
        protected OnlineBackendBase(IBackendSession backendSession, ISqlQueryBuilderFactory sqlQueryBuilderFactory,
            ITeamFilterSerializer teamFilterSerializer, IQueryFilterSerializer queryFilterSerializer,
            IQueryModifierService queryModifierService, IServerFeatureSet serverFeatureSet,
            ISmartTagFilterSerializer smartTagFilterSerializer, IBackendDateTimeHandler backendDateTimeHandler)
            : base(backendSession)
        {
            // Each field is set once from the matching argument and only read afterwards, so all
            // partial files share the same instances for the life of the backend.
            SqlQueryBuilderFactory = sqlQueryBuilderFactory;
            TeamFilterSerializer = teamFilterSerializer;
            QueryFilterSerializer = queryFilterSerializer;
            QueryModifierService = queryModifierService;
            ServerFeatureSet = serverFeatureSet;
            SmartTagFilterSerializer = smartTagFilterSerializer;
            BackendDateTimeHandler = backendDateTimeHandler;
        }

        /// <summary>
        /// Sends the login check with the session's credentials; a refused login comes back as the
        /// matching backend exception.
        /// </summary>
        public async Task CheckLogin(CancellationToken? cancellationToken = null)
        {
            // Only the awaited LoginAsync task is surfaced, so any exception it raises reaches the
            // caller unchanged and no result is returned.
            await LoginAsync(cancellationToken);
        }

        public async Task<DataObjectDescription> GetDescription(ObjectTypeName objectType, CancellationToken? cancellationToken = null)
        {
            // The description lookup is left entirely to the inherited LoadDescriptionAsync, with
            // the token passed on as given.
            return await LoadDescriptionAsync(objectType, cancellationToken);
        }

        public async Task<Schema> GetSchema(ObjectTypeName objectTypeName, CancellationToken? cancellationToken = null)
        {
            // No type argument is given, so the result type is inferred from the rest call
            // argument rather than named as in the other partial files.
            return await RunCallWithResultAsync(new GetSchemaRestCall(objectTypeName), cancellationToken);
        }

        /// <summary>
        /// Subclasses can override this method.
        /// </summary>
        public virtual async Task<IViewObjectList> GetViewList(ObjectTypeName objectTypeName, int? entriesPerPage = null)
        {
            // Unlike GetViewListAsync, which sends no page size, this passes the caller's
            // entriesPerPage into the call; neither a token nor a cached ETag is given, so the
            // defaults of RunCallWithResultAsync apply.
            return await RunCallWithResultAsync(new GetViewListRestCall(objectTypeName, null, entriesPerPage));
        }

        public async Task<IViewObjectList> GetCalendarViewList(CancellationToken? cancellationToken = null)
        {
            // GetCalendarViewListAsync is called with no arguments.
            return await GetCalendarViewListAsync();
        }

        public async Task<IViewObject> GetCalendarViewObject(GUID gguid, CancellationToken? cancellationToken = null)
        {
            // The view is fetched by its GUID alone, with the caller's token passed through.
            return await RunCallWithResultAsync(new GetCalendarViewObjectRestCall(gguid), cancellationToken);
        }

        public async Task<IViewObjectList> GetMapViewList()
        {
            // The map view definitions request takes no arguments, so every caller gets the same
            // list and cannot cancel it through this method.
            return await RunCallWithResultAsync(new GetMapViewDefinitionsRestCall());
        }


        public async Task<MapViewSession> InitializeMapViewSession(MapViewSessionParameters mapViewSessionParameters)
        {
            // InitializeMapViewSessionAsync runs InitializeMapViewSessionRestCall with no token
            // and no cached ETag, so this session start cannot be cancelled.
            return await InitializeMapViewSessionAsync(mapViewSessionParameters);
        }

        /// <summary>
        /// The returned session is parsed from the DELETE response and is a new object, not the
        /// instance that was passed in.
        /// </summary>
        public async Task<MapViewSession> CloseMapViewSession(MapViewSession mapViewSession)
        {
            // The work is done by CloseMapViewSessionAsync; this method only awaits it and returns
            // what it yields.
            return await CloseMapViewSessionAsync(mapViewSession);
        }

        public async Task<DataObjectList> GetViewContent(ObjectTypeName objectTypeName, GUID gguid, string searchTerm = null,
            IReadOnlyCollection<SmartTag> smartTags = null
            , IReadOnlyCollection<FieldName> fields = null, IEnumerable<IQueryOrdering> orderBy = null, int page = 1,
            int entriesPerPage = 100, bool includeDeactivatedContacts = false, CancellationToken? cancellationToken = null)
        {
            // The arguments are reordered to match GetViewContentAsync, which takes fields, paging
            // and ordering before the deactivation flag and smart tags. That method keeps
            // includeDeactivatedContacts only when the server supports it, so passing true to an
            // older server still yields active contacts only. The default page is 1 with 100
            // entries.
            return await GetViewContentAsync(objectTypeName, gguid, searchTerm, fields, page, entriesPerPage, orderBy, includeDeactivatedContacts, smartTags, cancellationToken);
        }

        public async Task<PublicHolidayCollection> GetPublicHolidays(DateTime startInterval, DateTime endInterval, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // The cached ETag goes along with the call, so the request can refer to the holiday
            // collection the caller already has for the same interval.
            return await RunCallWithResultAsync(new GetPublicHolidaysRestCall(startInterval, endInterval), cancellationToken, cachedEtag);
        }

        public async Task<IDataObject> ReloadDataObject(ObjectTypeName objectTypeName, GUID gguid,
            bool tagAsRecentlyUsed = false,
            bool includeMaxJournalId = false,
            bool includeIsFavorite = false,
            CancellationToken? cancellationToken = null)
        {
            // The reload goes through the abstract GetDataObject with no field list and no cached
            // ETag, so the server is not offered a version the caller already holds.
            return await GetDataObject(objectTypeName, gguid, tagAsRecentlyUsed, includeMaxJournalId, includeIsFavorite, null, null, cancellationToken);
        }

        public async Task DeleteDataObject(IDataObject dataObject)
        {
            // This overload and the DataObjectTag one both end in DeleteDataObjectAsync; which one
            // runs is chosen by the static type of the argument.
            await DeleteDataObjectAsync(dataObject);
        }

        public async Task DeleteDataObject(DataObjectTag dataObject)
        {
            // A DataObjectTag carries only the record's identity, so this overload deletes without
            // a loaded record.
            await DeleteDataObjectAsync(dataObject);
        }

        /// <summary>
        /// The record is sent as the module's server type and the GUID.
        /// </summary>
        public async Task MarkDataObjectAsRecentlyUsed(ObjectTypeName objectTypeName, GUID gguid, CancellationToken? cancellationToken = null)
        {
            // The type name and GUID go through unchanged; no check is made here that the record
            // exists.
            await MarkDataObjectAsRecentlyUsedAsync(objectTypeName, gguid, cancellationToken);
        }

        /// <summary>
        /// The file goes to the document file resource as a stream, and the server's JSON
        /// reply is read as the GUID of the stored file.
        /// </summary>
        public async Task<GUID> UploadFile(Stream streamToUpload, string fileExtension, CancellationToken? cancellationToken = null)
        {
            // UploadFileStreamAsync builds an UploadFileStreamRestCall with the server feature
            // set, so any feature gating happens inside that call. Unlike UploadFileStreamAsync,
            // this method has no default extension, so the caller must always name one.
            return await UploadFileStreamAsync(streamToUpload, fileExtension, cancellationToken);
        }

        /// <summary>
        /// A null description is passed on as a null collection, not as an array holding null, and
        /// only page 1 with one entry is asked for. If a record has three matching links, just the
        /// first the server returns comes back.
        /// </summary>
        public async Task<IDataObject> GetLinkedDataObject(ObjectTypeName sourceObjectTypeName, GUID sourceGuid,
            ObjectTypeName targetObjectTypeName, LinkQueryDescription linkQueryDescription, bool considerUncommittedRecords = false, IReadOnlyCollection<FieldName> fields = null, CancellationToken? cancellationToken = null)
        {
            // The first record of the linked records is the linked record.
            IDataObjectList linked = await GetLinkedDataObjects(sourceObjectTypeName, sourceGuid, targetObjectTypeName,
                linkQueryDescription == null ? null : new[] { linkQueryDescription }, page: 1, entriesPerPage: 1, fields: fields,
                includeUncommittedRecords: considerUncommittedRecords, cancellationToken: cancellationToken);

            // The null-conditional handles a null list and FirstOrDefault handles an empty one, so
            // in both cases the caller gets null instead of an exception.
            return linked?.FirstOrDefault();
        }

        public async Task<DataObjectTag> CreateDataObject(IDataObject dataObject, bool tagAsRecentlyUsed = false)
        {
            // The record is not tagged as recently used unless the caller asks for it.
            return await CreateDataObjectAsync(dataObject, tagAsRecentlyUsed);
        }

        public async Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, Query query, string searchTerm = "", IReadOnlyCollection<SmartTag> smartTags = null,
            int page = 1,
            int entriesPerPage = 100,
            IReadOnlyCollection<FieldName> fields = null,
            bool excludePrivateForeignRecords = false,
            bool includeUncommittedRecords = false,
            CancellationToken? cancellationToken = null)

        {
            // The arguments are reordered into the order LoadDataObjectsAsync expects, with paging
            // last before the token. The default of 100 entries per page equals the split point of
            // GetPagedDataObjectListAsync. The default search term here is an empty string, while
            // GetViewContent defaults to null.
            return await LoadDataObjectsAsync(objectTypeName, searchTerm, smartTags, query, fields, excludePrivateForeignRecords, includeUncommittedRecords, page, entriesPerPage, cancellationToken);
        }

        public async Task<DataObjectList> GetDataObjectsByInterval(ObjectTypeName objectTypeName, DateTime intervalStartTime,
            DateTime intervalEndTime, string orderByField, int limit = 100, IReadOnlyCollection<FieldName> fields = null, TeamFilter teamFilter = null, CancellationToken? cancellationToken = null)
        {
            // The limit moves from the caller's fourth-from-last slot to just before the token,
            // after fields and teamFilter.
            return await LoadDataObjectsByIntervalAsync(objectTypeName, intervalStartTime, intervalEndTime, orderByField, fields, teamFilter, limit, cancellationToken);
        }

        /// <summary>
        /// From here on every member is abstract, so a concrete backend must implement each one
        /// before it can be created.
        /// </summary>
        abstract public Task<ObjectTypeMetadataCollection> GetMetadata(IEnumerable<ObjectTypeName> objectTypeNames, string cachedEtag = null, CancellationToken? cancellationToken = null);

        abstract public Task<SyncInfo> GetSyncInfo(ObjectTypeName objectTypeName, string cachedEtag = null, CancellationToken? cancellationToken = null);

        abstract public Task<IViewObject> GetViewObject(ObjectTypeName objectTypeName, GUID gguid, CancellationToken? cancellationToken = null);

        /// <summary>
        /// ReloadDataObject relies on this member, always with null fields and a null cached ETag.
        /// </summary>
        abstract public Task<IDataObject> GetDataObject(ObjectTypeName objectTypeName, GUID gguid, bool tagAsRecentlyUsed = false, bool includeMaxJournalId = false,
            bool includeIsFavorite = false, IReadOnlyCollection<FieldName> fields = null, string cachedEtag = null, CancellationToken? cancellationToken = null);

        /// <summary>
        /// The sync create and update members take no cancellation token, unlike most members here,
        /// so a started request cannot be cancelled through them.
        /// </summary>
        abstract public Task<DataObjectTag> CreateSyncDataObject(IDataObject syncDataObject, bool tagAsRecentlyUsed = false);

        abstract public Task<DataObjectTag> UpdateSyncDataObject(IDataObject syncDataObject, bool tagAsRecentlyUsed = false);

        abstract public Task<DataObjectList> GetListForLocation(string sessionId, string tileId, string clusterCategory, string orderBy, bool includeDeactivatedContacts = false,
            CancellationToken? cancellationToken = null);

        abstract public Task<HierarchicalLinkParentList> GetLinkHierarchy(ObjectTypeName objectTypeName, GUID guid, string linkHierarchyId, CancellationToken? cancellationToken = null);

        /// <summary>
        /// A call giving only guid and imageSize binds to this Stream overload, because the
        /// BinaryResponse overload would need default values for its remaining parameters.
        /// </summary>
        abstract public Task<Stream> GetUserImage(GUID guid, int? imageSize = null);

        /// <summary>
        /// This overload adds a token and an If-None-Match ETag, so the caller can make the image
        /// request conditional and read the reply as a BinaryResponse.
        /// </summary>
        abstract public Task<BinaryResponse> GetUserImage(GUID guid, int? imageSize = null, CancellationToken? cancellationToken = null, string ifNoneMatchETag = null);

        abstract public Task<DataObjectList> GetDuplicatedAddressCandidates(IDataObject dataObject);

        abstract public Task<AddressImportResult> ImportContacts(ICrossPlatformFile mappingsFile, ICrossPlatformFile contactsCsvFile, string keyword,
            bool createPrivateRecords, bool createPublicRecords, IReadOnlyCollection<int> usersWithFullAccess, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Products page with the same defaults as GetDataObjectList: page 1 and 100 entries.
        /// </summary>
        abstract public Task<IDataObjectList> GetAvailableProducts(string searchTerm = "", Query query = null, int page = 1, 
            int entriesPerPage = 100, CancellationToken? cancellationToken = null);

        abstract public Task<GeoSessionDataList> OpenInitializeMapViewSession(string viewId, int? clusterLevel = null, CancellationToken? cancellationToken = null);

        abstract public Task<GeoSessionDataList> GetContactsInArea(string sessionId, double topLeftLatitude, double bottomRightLatitude, double topLeftLongitude, double bottomRightLongitude,
            int? zoomLevel = null, CancellationToken? cancellationToken = null);

        abstract public Task<ContactsInGeoTileList> GetContactsInGeoTile(string sessionId, string geoTileId, CancellationToken? cancellationToken = null);

        abstract public Task<ContactsInGeoTileList> GetProximityContacts(string sessionId, double? searchCenterLatitude = null, double? searchCenterLongitude = null,
            double? searchRadius = null, CancellationToken? cancellationToken = null);

        abstract public Task CreateLink(LinkObject link, CancellationToken? cancellationToken = null);

        abstract public Task<GuessedGender> GuessGender(string christianName, CancellationToken? cancellationToken);

        abstract public Task<GuessedSalutation> GuessSalutation(IDataObject dataObject, CancellationToken? cancellationToken = null);

        abstract public Task CheckoutDocument(GUID guid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null);

        abstract public Task CheckinDocument(GUID documentGuid, string etag, ICrossPlatformFile fileToCheckin, string fileExtension, bool createNewVersion,
            CancellationToken? cancellationToken = null);

        abstract public Task<CalendarDuration> GetCalendarDuration(DateTime startDate, DateTime endDate, CancellationToken? cancellationToken = null);

        abstract public Task<LoginInformationObject> GetLastLoginInformation();

        abstract public Task MassFavorize(ObjectTypeName objectType, IEnumerable<GUID> guids);

        abstract public Task<IDataObjectList> GetServiceAgreementsForTicket(GUID customerGuid, GUID submitterGuid, string searchTerm = null, IReadOnlyCollection<FieldName> fields = null,
            TeamFilter teamFilter = null, IEnumerable<IQueryOrdering> orderBy = null, int page = 1,
            int entriesPerPage = 100, CancellationToken? cancellationToken = null);

        /// <summary>
        /// The service agreement defaults to null, so hotline times can be asked for without one.
        /// </summary>
        abstract public Task<IDataObject> CalculateTicketHotlineTimes(DateTime startDate, String priority, GUID serviceAgreementGuid = null, CancellationToken? cancellationToken = null);

        abstract public Task<DataObjectList> UvzCompanyNameSearch(string companyNameQuery, CancellationToken? cancellationToken = null);

        abstract public Task<UvzCompanyInfo> GetUvzCompanyInfo(string ebidNumber, CancellationToken? cancellationToken = null);

        abstract public Task<List<DatabaseDescription>> GetServerDatabases(CancellationToken? cancellationToken = null);

        abstract public Task<GUID> SendInvitationManagementRequest(InvitationManagementRequest request, CancellationToken? cancellationToken = null);

        abstract public Task SetEventRegistrationState(GUID registrationGuid, String registrationState, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Unlike the other abstract members, this returns the converted string directly rather
        /// than a task.
        /// </summary>
        abstract public string ConvertSyncRecordEtagToBackendRecordEtag(string syncRecordEtag);
    }
}
