/*
 * Implements the gW product's server operations by overriding OnlineBackendBase members. Each
 * override builds one rest call object from its arguments and hands it to the inherited
 * RunCallWithResultAsync or RunCallWithoutResultAsync, together with the optional cancellation
 * token and, for cacheable reads, the caller's ETag. The class keeps no state of its own: every
 * dependency goes to the base constructor and is read back through base properties, which Clone
 * uses to build a twin. Some request options are gated on the server's feature set. The two
 * clustered map-session members throw NotSupportedOnBackendException instead of calling the
 * server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Rest.Calls;
using LorleRix.Backend.Rest.Calls.DocumentEdit;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Dates;
using LorleRix.Backend.Services.Querying.Modifiers;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.Backend.Services.Querying.SqlBuilder;
using LorleRix.Backend.Session;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Maps;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Schema;

namespace LorleRix.Backend
{
    /// <summary>
    /// The online backend of the gW product: the server calls of OnlineBackendBase, with the gW
    /// forms of the calls that differ between products. Logging in, the session and its
    /// credentials are those of the backend session's REST session for the Xrm API.
    /// </summary>
    public class GwBackend : OnlineBackendBase
    {
        /// <summary>
        /// Adds no setup of its own and passes every dependency unchanged to the base, so a
        /// dependency added there must also be added here and in Clone.
        /// </summary>
        public GwBackend(IBackendSession backendSession, ISqlQueryBuilderFactory sqlQueryBuilderFactory,
            ITeamFilterSerializer teamFilterSerializer, IQueryFilterSerializer queryFilterSerializer,
            IQueryModifierService queryModifierService, IServerFeatureSet serverFeatureSet,
            ISmartTagFilterSerializer smartTagFilterSerializer, IBackendDateTimeHandler backendDateTimeHandler)
            : base(backendSession, sqlQueryBuilderFactory, teamFilterSerializer, queryFilterSerializer,
                queryModifierService, serverFeatureSet, smartTagFilterSerializer, backendDateTimeHandler)
        {
        }

        /// <summary>
        /// Returns a new instance built from the same session and services read back from the base
        /// properties, so the copy works against the same server session; nothing else needs
        /// copying because this class holds no fields.
        /// </summary>
        protected override IOnlineBackend Clone()
        {
            return new GwBackend(BackendSession, SqlQueryBuilderFactory, TeamFilterSerializer, QueryFilterSerializer,
                QueryModifierService, ServerFeatureSet, SmartTagFilterSerializer, BackendDateTimeHandler);
        }

        public override async Task<ObjectTypeMetadataCollection> GetMetadata(IEnumerable<ObjectTypeName> objectTypeNames, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // The cached ETag is handed to the runner together with the call, as in the other
            // cacheable reads of this class.
            return await RunCallWithResultAsync(new GetMetadataRestCall { ObjectTypeNames = objectTypeNames }, cancellationToken, cachedEtag);
        }

        public override async Task<SyncInfo> GetSyncInfo(ObjectTypeName objectTypeName, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Uses the gW form of the sync info call and passes the cached ETag on in the same way
            // as GetMetadata.
            return await RunCallWithResultAsync(new GwGetSyncInfoRestCall(objectTypeName), cancellationToken, cachedEtag);
        }

        public override async Task<IViewObject> GetViewObject(ObjectTypeName objectTypeName, GUID gguid, CancellationToken? cancellationToken = null)
        {
            // The GUID is cast to string before it goes into the call, whereas GetLinkHierarchy
            // passes the GUID object itself.
            return await RunCallWithResultAsync(new GetViewObjectRestCall(objectTypeName, (string)gguid), cancellationToken);
        }

        public override async Task<IDataObject> GetDataObject(ObjectTypeName objectTypeName, GUID gguid, bool tagAsRecentlyUsed = false, bool includeMaxJournalId = false,
            bool includeIsFavorite = false, IReadOnlyCollection<FieldName> fields = null, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // The optional flags and the field list are copied onto the call as given; a null
            // fields collection is passed on unchanged.
            var call = new GetDataObjectRestCall(objectTypeName, (string)gguid)
            {
                TagAsRecentlyUsed = tagAsRecentlyUsed,
                IncludeMaxJournalId = includeMaxJournalId,
                IncludeIsFavorite = includeIsFavorite,
                Fields = fields
            };
            return await RunCallWithResultAsync(call, cancellationToken, cachedEtag);
        }

        public override async Task<DataObjectTag> CreateSyncDataObject(IDataObject syncDataObject, bool tagAsRecentlyUsed = false)
        {
            // Creating and updating sync objects take no cancellation token, so these calls run
            // without one.
            return await RunCallWithResultAsync(new GwCreateSyncDataObjectCall(syncDataObject) { TagAsRecentlyUsed = tagAsRecentlyUsed });
        }

        public override async Task<DataObjectTag> UpdateSyncDataObject(IDataObject syncDataObject, bool tagAsRecentlyUsed = false)
        {
            return await RunCallWithResultAsync(new GwUpdateSyncDataObjectCall(syncDataObject) { TagAsRecentlyUsed = tagAsRecentlyUsed });
        }

        public override async Task<DataObjectList> GetListForLocation(string sessionId, string tileId, string clusterCategory, string orderBy, bool includeDeactivatedContacts = false,
            CancellationToken? cancellationToken = null)
        {
            // The caller's flag only takes effect when the server reports support for it; for
            // example, true on a server without ListEndpointsSupportIncludingDeactivatedContacts
            // sends false.
            var call = new GetListForLocationRestCall(sessionId, tileId, clusterCategory, orderBy)
            {
                IncludeDeactivatedContacts = includeDeactivatedContacts && ServerFeatureSet.ListEndpointsSupportIncludingDeactivatedContacts.IsAvailable
            };
            return await RunCallWithResultAsync(call, cancellationToken);
        }

        public override async Task<HierarchicalLinkParentList> GetLinkHierarchy(ObjectTypeName objectTypeName, GUID guid, string linkHierarchyId, CancellationToken? cancellationToken = null)
        {
            // The hierarchy id is passed as given; no feature check is made for this call.
            return await RunCallWithResultAsync(new GetLinkHierarchyRestCall(objectTypeName, guid, linkHierarchyId), cancellationToken);
        }

        public override async Task<Stream> GetUserImage(GUID guid, int? imageSize = null)
        {
            // Calls the overload below with no token and no ETag and returns only the stream; a
            // null answer gives null instead of throwing.
            var image = await GetUserImage(guid, imageSize, null, null);
            return image?.Stream;
        }

        /// <summary>
        /// The image is scaled to fit a square of imageSize.
        /// </summary>
        public override async Task<BinaryResponse> GetUserImage(GUID guid, int? imageSize = null, CancellationToken? cancellationToken = null, string ifNoneMatchETag = null)
        {
            // imageSize is passed as both of the call's size arguments, which gives the square
            // described above; a null size is passed on for both, and the caller's ETag goes to
            // the runner with the call.
            return await RunCallWithResultAsync(new GwGetUserImageRestCall(guid, imageSize, imageSize), cancellationToken, ifNoneMatchETag);
        }

        public override async Task<DataObjectList> GetDuplicatedAddressCandidates(IDataObject dataObject)
        {
            // Runs without a cancellation token and sends the whole data object to the duplicate
            // check.
            return await RunCallWithResultAsync(new GwGetAddressDuplicatesRestCall(dataObject));
        }

        public override async Task<AddressImportResult> ImportContacts(ICrossPlatformFile mappingsFile, ICrossPlatformFile contactsCsvFile, string keyword,
            bool createPrivateRecords, bool createPublicRecords, IReadOnlyCollection<int> usersWithFullAccess, CancellationToken? cancellationToken = null)
        {
            // The mappings are the XML mapping file and the contacts the CSV file that the address
            // book import writes.
            var message = new MultipartRequestMessage(new[]
            {
                new MultipartRequestPart(mappingsFile, "mappings", "application", "xml"),
                new MultipartRequestPart(contactsCsvFile, "fields", "text", "csv")
            });
            // The access options and the ids of users with full access go to the call alongside
            // the two-part message, and the cancellation token covers the whole upload.
            return await RunCallWithResultAsync(new AddressImportRestCall(message, keyword, createPrivateRecords, createPublicRecords, usersWithFullAccess), cancellationToken);
        }

        public override async Task<IDataObjectList> GetAvailableProducts(string searchTerm = "", Query query = null, int page = 1,
            int entriesPerPage = 100, CancellationToken? cancellationToken = null)
        {
            // The call takes both serializers for its query and filter text; when the caller omits
            // them, page 1 and 100 entries per page are used.
            var call = new GwGetAvailableProductsRestCall(TeamFilterSerializer, QueryFilterSerializer)
            {
                SearchTerm = searchTerm,
                Query = query,
                Page = page,
                EntriesPerPage = entriesPerPage
            };
            return await RunCallWithResultAsync(call, cancellationToken);
        }

        /// <summary>
        /// The clustered map sessions of the other product; the gW server answers map views
        /// through InitializeMapViewSession.
        /// </summary>
        public override Task<GeoSessionDataList> OpenInitializeMapViewSession(string viewId, int? clusterLevel = null, CancellationToken? cancellationToken = null)
        {
            // Throws at once, so callers must expect NotSupportedOnBackendException here rather
            // than an empty list.
            throw new NotSupportedOnBackendException();
        }

        public override Task<GeoSessionDataList> GetContactsInArea(string sessionId, double topLeftLatitude, double bottomRightLatitude, double topLeftLongitude, double bottomRightLongitude,
            int? zoomLevel = null, CancellationToken? cancellationToken = null)
        {
            // Belongs to the same clustered map flow and is likewise unsupported; the tile and
            // proximity lookups below do reach the server.
            throw new NotSupportedOnBackendException();
        }

        public override async Task<ContactsInGeoTileList> GetContactsInGeoTile(string sessionId, string geoTileId, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(new GetContactsInGeoTileRestCall(sessionId, geoTileId), cancellationToken);
        }

        public override async Task<ContactsInGeoTileList> GetProximityContacts(string sessionId, double? searchCenterLatitude = null, double? searchCenterLongitude = null,
            double? searchRadius = null, CancellationToken? cancellationToken = null)
        {
            // Reuses the geo tile call with a null tile id plus the search centre and radius; any
            // of these three values may be null and is passed on as it is.
            return await RunCallWithResultAsync(new GetContactsInGeoTileRestCall(sessionId, null, searchCenterLatitude, searchCenterLongitude, searchRadius), cancellationToken);
        }

        public override async Task CreateLink(LinkObject link, CancellationToken? cancellationToken = null)
        {
            // Whether roles are sent with the link depends on the LinkCreationWithRoles feature,
            // which is read again on each call.
            await RunCallWithoutResultAsync(new GwCreateLinkObjectRestCall(link, ServerFeatureSet.LinkCreationWithRoles.IsAvailable), cancellationToken);
        }

        public override async Task<GuessedGender> GuessGender(string christianName, CancellationToken? cancellationToken)
        {
            return await RunCallWithResultAsync(new GwGuessGenderRestCall(christianName), cancellationToken);
        }

        public override async Task<GuessedSalutation> GuessSalutation(IDataObject dataObject, CancellationToken? cancellationToken = null)
        {
            // The whole data object goes to the salutation call rather than single name fields.
            return await RunCallWithResultAsync(new GwGuessSalutationByFieldsRestCall(dataObject), cancellationToken);
        }

        public override async Task CheckoutDocument(GUID guid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
        {
            // The checkout call receives the output file; its result value is awaited but not
            // returned to the caller.
            await RunCallWithResultAsync(new GwCheckoutDocumentRestCall((string)guid, outputFile), cancellationToken);
        }

        public override async Task CheckinDocument(GUID documentGuid, string etag, ICrossPlatformFile fileToCheckin, string fileExtension, bool createNewVersion,
            CancellationToken? cancellationToken = null)
        {
            // Always checks in with the Document object type, passes the feature set to the call
            // and gives null for the argument between the file extension and createNewVersion.
            await RunCallWithoutResultAsync(new GwCheckinDocumentRestCall(ServerFeatureSet, ObjectTypeNames.Document, documentGuid, etag, fileToCheckin, fileExtension, null, createNewVersion), cancellationToken);
        }

        public override async Task<CalendarDuration> GetCalendarDuration(DateTime startDate, DateTime endDate, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(new GetCalendarDurationRestCall(startDate, endDate), cancellationToken);
        }

        /// <summary>
        /// The server lists the user's logins; the first is the last one.
        /// </summary>
        public override async Task<LoginInformationObject> GetLastLoginInformation()
        {
            // A null list gives null through the null-conditional, and an empty list also gives
            // null through FirstOrDefault.
            var logins = await RunCallWithResultAsync(new UserSelfLogininformationRestCall());
            return logins?.FirstOrDefault();
        }

        public override async Task MassFavorize(ObjectTypeName objectType, IEnumerable<GUID> guids)
        {
            // All GUIDs are sent in a single call, which runs without a cancellation token.
            await RunCallWithoutResultAsync(new GwMassFavorizationRestCall(objectType, guids));
        }

        public override async Task<IDataObjectList> GetServiceAgreementsForTicket(GUID customerGuid, GUID submitterGuid, string searchTerm = null, IReadOnlyCollection<FieldName> fields = null,
            TeamFilter teamFilter = null, IEnumerable<IQueryOrdering> orderBy = null, int page = 1,
            int entriesPerPage = 100, CancellationToken? cancellationToken = null)
        {
            // Unlike GetAvailableProducts, this call takes only the team filter serializer; search
            // term, fields, team filter and ordering are passed as given, null included.
            var call = new GetServiceAgreementsForTicketRestCall(TeamFilterSerializer)
            {
                CustomerGuid = customerGuid,
                SubmitterGuid = submitterGuid,
                SearchTerm = searchTerm,
                Fields = fields,
                TeamFilter = teamFilter,
                OrderBy = orderBy,
                Page = page,
                EntriesPerPage = entriesPerPage
            };
            return await RunCallWithResultAsync(call, cancellationToken);
        }

        public override async Task<IDataObject> CalculateTicketHotlineTimes(DateTime startDate, String priority, GUID serviceAgreementGuid = null, CancellationToken? cancellationToken = null)
        {
            // The service agreement GUID defaults to null and is passed on unchanged.
            return await RunCallWithResultAsync(new TicketHotlineTimesCalculationRestCall(startDate, priority, serviceAgreementGuid), cancellationToken);
        }

        public override async Task<DataObjectList> UvzCompanyNameSearch(string companyNameQuery, CancellationToken? cancellationToken = null)
        {
            // The company name query is passed to the call without any trimming or escaping here.
            return await RunCallWithResultAsync(new GwUvzCompanyNameSearchRestCall(companyNameQuery), cancellationToken);
        }

        public override async Task<UvzCompanyInfo> GetUvzCompanyInfo(string ebidNumber, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(new GwGetUvzCompanyInfoRestCall(ebidNumber), cancellationToken);
        }

        public override async Task<List<DatabaseDescription>> GetServerDatabases(CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(new GetDatabasesRestCall(), cancellationToken);
        }

        public override async Task<GUID> SendInvitationManagementRequest(InvitationManagementRequest request, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(new InvitationmanagementRestCall(request), cancellationToken);
        }

        public override async Task SetEventRegistrationState(GUID registrationGuid, String registrationState, CancellationToken? cancellationToken = null)
        {
            await RunCallWithoutResultAsync(new GwSetEventRegistrationStateRestCall(registrationGuid, registrationState), cancellationToken);
        }

        /// <summary>
        /// The gW server hands out a record's ETag unchanged in its synchronization records.
        /// </summary>
        public override string ConvertSyncRecordEtagToBackendRecordEtag(string syncRecordEtag)
        {
            // Returns the input unchanged, null included, so on this backend a sync record's ETag
            // and the record's own ETag are the same string.
            return syncRecordEtag;
        }
    }
}
