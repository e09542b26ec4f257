/*
 * OpenBackend implements the base backend's server operations by building one REST call object per
 * operation and handing it to the base class's RunCallWithResultAsync or
 * RunCallWithoutResultAsync, along with the optional cancellation token and, for some reads, an
 * ETag. It holds no state of its own; the session, serializers, query builder factory, feature set
 * and date handler all come from the base class. Optional request parameters are gated on
 * ServerFeatureSet, so a flag is sent only when the connected server reports the matching feature.
 * Operations this server does not offer throw NotSupportedOnBackendException instead of calling
 * out.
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
    /// The online backend of the TortaVel and PIA products: the server calls of OnlineBackendBase,
    /// with the Open forms of the calls that differ between products.
    /// </summary>
    public class OpenBackend : OnlineBackendBase
    {
        /// <summary>
        /// All dependencies go straight to the base class; this class adds no fields, so the base
        /// properties are the only state.
        /// </summary>
        public OpenBackend(IBackendSession backendSession, ISqlQueryBuilderFactory sqlQueryBuilderFactory,
            ITeamFilterSerializer teamFilterSerializer, IQueryFilterSerializer queryFilterSerializer,
            IQueryModifierService queryModifierService, IServerFeatureSet serverFeatureSet,
            ISmartTagFilterSerializer smartTagFilterSerializer, IBackendDateTimeHandler backendDateTimeHandler)
            : base(backendSession, sqlQueryBuilderFactory, teamFilterSerializer, queryFilterSerializer,
                queryModifierService, serverFeatureSet, smartTagFilterSerializer, backendDateTimeHandler)
        {
        }

        /// <summary>
        /// Builds a fresh instance that shares the same session and services as this one.
        /// </summary>
        protected override IOnlineBackend Clone()
        {
            // Arguments must stay in the constructor's order; a parameter added to the constructor
            // has to be passed here too, or clones will differ from the original.
            return new OpenBackend(BackendSession, SqlQueryBuilderFactory, TeamFilterSerializer, QueryFilterSerializer,
                QueryModifierService, ServerFeatureSet, SmartTagFilterSerializer, BackendDateTimeHandler);
        }

        public override async Task<ObjectTypeMetadataCollection> GetMetadata(IEnumerable<ObjectTypeName> objectTypeNames, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(new GetMetadataRestCall { ObjectTypeNames = objectTypeNames }, cancellationToken, cachedEtag);
        }

        public override Task<SyncInfo> GetSyncInfo(ObjectTypeName objectTypeName, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // The sync info endpoint is one of the gW server.
            throw new NotSupportedOnBackendException();
        }

        public override async Task<IViewObject> GetViewObject(ObjectTypeName objectTypeName, GUID gguid, CancellationToken? cancellationToken = null)
        {
            // The GUID is cast to its string form because the call takes the record id as text.
            return await RunCallWithResultAsync(new GetViewObjectRestCall(objectTypeName, (string)gguid), cancellationToken);
        }

        public override async Task<IDataObject> GetDataObject(ObjectTypeName objectTypeName, GUID gguid, bool tagAsRecentlyUsed = false, bool includeMaxJournalId = false,
            bool includeIsFavorite = false, IReadOnlyCollection<FieldName> fields = null, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // The optional flags and field list are set as properties on the call rather than
            // through its constructor, so callers that leave the defaults send the call in its
            // plain form.
            var call = new GetDataObjectRestCall(objectTypeName, (string)gguid)
            {
                TagAsRecentlyUsed = tagAsRecentlyUsed,
                IncludeMaxJournalId = includeMaxJournalId,
                IncludeIsFavorite = includeIsFavorite,
                Fields = fields
            };
            return await RunCallWithResultAsync(call, cancellationToken, cachedEtag);
        }

        public override Task<DataObjectTag> CreateSyncDataObject(IDataObject syncDataObject, bool tagAsRecentlyUsed = false)
        {
            // Sync records are written through the OpenSync calls on this server.
            throw new NotSupportedOnBackendException();
        }

        public override Task<DataObjectTag> UpdateSyncDataObject(IDataObject syncDataObject, bool tagAsRecentlyUsed = false)
        {
            // Like CreateSyncDataObject, updating sync records is not offered by this backend.
            throw new NotSupportedOnBackendException();
        }

        public override async Task<DataObjectList> GetListForLocation(string sessionId, string tileId, string clusterCategory, string orderBy, bool includeDeactivatedContacts = false,
            CancellationToken? cancellationToken = null)
        {
            // The deactivated-contacts option is sent only when both the caller asks for it and
            // the server feature is available; a caller passing true to a server without the
            // feature gets false, so that server never receives the option.
            var call = new GetListForLocationRestCall(sessionId, tileId, clusterCategory, orderBy)
            {
                IncludeDeactivatedContacts = includeDeactivatedContacts && ServerFeatureSet.ListEndpointsSupportIncludingDeactivatedContacts.IsAvailable
            };
            return await RunCallWithResultAsync(call, cancellationToken);
        }

        public override async Task<HierarchicalLinkParentList> GetLinkHierarchy(ObjectTypeName objectTypeName, GUID guid, string linkHierarchyId, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(new GetLinkHierarchyRestCall(objectTypeName, guid, linkHierarchyId), cancellationToken);
        }

        public override async Task<Stream> GetUserImage(GUID guid, int? imageSize = null)
        {
            // Delegates to the overload below with no cancellation token and no ETag.
            var image = await GetUserImage(guid, imageSize, null, null);
            // A null response yields a null stream rather than an exception.
            return image?.Stream;
        }

        /// <summary>
        /// The image is scaled to fit a square of imageSize.
        /// </summary>
        public override async Task<BinaryResponse> GetUserImage(GUID guid, int? imageSize = null, CancellationToken? cancellationToken = null, string ifNoneMatchETag = null)
        {
            // imageSize is passed as both width and height, which gives the square described
            // above; a null size is passed as null for both.
            return await RunCallWithResultAsync(new OpenGetUserImageRestCall(guid, imageSize, imageSize), cancellationToken, ifNoneMatchETag);
        }

        public override async Task<DataObjectList> GetDuplicatedAddressCandidates(IDataObject dataObject)
        {
            // This call is run without a cancellation token.
            return await RunCallWithResultAsync(new OpenGetAddressDuplicatesRestCall(dataObject));
        }

        /// <summary>
        /// The multipart parts are sent in a fixed order, mapping file first and then the CSV,
        /// under the part names "mappings" and "fields".
        /// </summary>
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
            // The keyword, the private and public record flags and the list of users with full
            // access travel with the multipart message in the same call.
            return await RunCallWithResultAsync(new AddressImportRestCall(message, keyword, createPrivateRecords, createPublicRecords, usersWithFullAccess), cancellationToken);
        }

        /// <summary>
        /// searchTerm, query and paging are ignored because the method throws before using them.
        /// </summary>
        public override Task<IDataObjectList> GetAvailableProducts(string searchTerm = "", Query query = null, int page = 1,
            int entriesPerPage = 100, CancellationToken? cancellationToken = null)
        {
            // The product catalog call is one of the gW server.
            throw new NotSupportedOnBackendException();
        }

        public override async Task<GeoSessionDataList> OpenInitializeMapViewSession(string viewId, int? clusterLevel = null, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(new OpenInitializeMapViewSessionRestCall(viewId, clusterLevel), cancellationToken);
        }

        /// <summary>
        /// The area is given by its top-left and bottom-right corners; note that the latitudes come
        /// before the longitudes in the argument order.
        /// </summary>
        public override async Task<GeoSessionDataList> GetContactsInArea(string sessionId, double topLeftLatitude, double bottomRightLatitude, double topLeftLongitude, double bottomRightLongitude,
            int? zoomLevel = null, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(new OpenGetContactsInAreaRestCall(sessionId, topLeftLatitude, bottomRightLatitude, topLeftLongitude, bottomRightLongitude, zoomLevel), cancellationToken);
        }

        public override async Task<ContactsInGeoTileList> GetContactsInGeoTile(string sessionId, string geoTileId, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(new GetContactsInGeoTileRestCall(sessionId, geoTileId), cancellationToken);
        }

        public override async Task<ContactsInGeoTileList> GetProximityContacts(string sessionId, double? searchCenterLatitude = null, double? searchCenterLongitude = null,
            double? searchRadius = null, CancellationToken? cancellationToken = null)
        {
            // Proximity search reuses the geo tile call with a null tile id, passing the search
            // centre and radius instead.
            return await RunCallWithResultAsync(new GetContactsInGeoTileRestCall(sessionId, null, searchCenterLatitude, searchCenterLongitude, searchRadius), cancellationToken);
        }

        public override async Task CreateLink(LinkObject link, CancellationToken? cancellationToken = null)
        {
            // Roles in the link are sent only when the server reports link creation with roles;
            // otherwise the call is told they are not supported.
            await RunCallWithoutResultAsync(new OpenCreateLinkObjectRestCall(link, ServerFeatureSet.LinkCreationWithRoles.IsAvailable), cancellationToken);
        }

        public override async Task<GuessedGender> GuessGender(string christianName, CancellationToken? cancellationToken)
        {
            return await RunCallWithResultAsync(new OpenGuessGenderRestCall(christianName), cancellationToken);
        }

        public override async Task<GuessedSalutation> GuessSalutation(IDataObject dataObject, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(new OpenGuessSalutationByFieldsRestCall(dataObject), cancellationToken);
        }

        public override async Task CheckoutDocument(GUID guid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
        {
            // RunCallWithResultAsync is used and its result discarded; the output file is handed
            // to the call object, which receives the downloaded content.
            await RunCallWithResultAsync(new OpenCheckoutDocumentRestCall((string)guid, outputFile), cancellationToken);
        }

        public override async Task CheckinDocument(GUID documentGuid, string etag, ICrossPlatformFile fileToCheckin, string fileExtension, bool createNewVersion,
            CancellationToken? cancellationToken = null)
        {
            // The object type is fixed to Document, and the ETag passed by the caller goes into
            // the call together with the file, its extension and the versioning choice.
            await RunCallWithoutResultAsync(new OpenCheckinDocumentRestCall(ServerFeatureSet, ObjectTypeNames.Document, documentGuid, etag, fileToCheckin, fileExtension, null, createNewVersion), cancellationToken);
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
            // Runs without a cancellation token.
            var logins = await RunCallWithResultAsync(new UserSelfLogininformationRestCall());
            // An empty list or a null response both yield null instead of throwing.
            return logins?.FirstOrDefault();
        }

        public override async Task MassFavorize(ObjectTypeName objectType, IEnumerable<GUID> guids)
        {
            // All GUIDs are sent in one call rather than one call per record, and no cancellation
            // token is passed.
            await RunCallWithoutResultAsync(new OpenMassFavorizationRestCall(objectType, guids));
        }

        public override async Task<IDataObjectList> GetServiceAgreementsForTicket(GUID customerGuid, GUID submitterGuid, string searchTerm = null, IReadOnlyCollection<FieldName> fields = null,
            TeamFilter teamFilter = null, IEnumerable<IQueryOrdering> orderBy = null, int page = 1,
            int entriesPerPage = 100, CancellationToken? cancellationToken = null)
        {
            // The team filter serializer is given to the call so it can turn TeamFilter into
            // request text; paging defaults to page 1 with 100 entries.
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
            // serviceAgreementGuid defaults to null and is passed through unchanged, so the
            // calculation can run without a service agreement.
            return await RunCallWithResultAsync(new TicketHotlineTimesCalculationRestCall(startDate, priority, serviceAgreementGuid), cancellationToken);
        }

        public override async Task<DataObjectList> UvzCompanyNameSearch(string companyNameQuery, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(new OpenUvzCompanyNameSearchRestCall(companyNameQuery), cancellationToken);
        }

        public override async Task<UvzCompanyInfo> GetUvzCompanyInfo(string ebidNumber, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(new OpenGetUvzCompanyInfoRestCall(ebidNumber), cancellationToken);
        }

        public override async Task<List<DatabaseDescription>> GetServerDatabases(CancellationToken? cancellationToken = null)
        {
            // Lists the databases on the server.
            return await RunCallWithResultAsync(new GetDatabasesRestCall(), cancellationToken);
        }

        public override async Task<GUID> SendInvitationManagementRequest(InvitationManagementRequest request, CancellationToken? cancellationToken = null)
        {
            // The GUID returned by the server is the call's result.
            return await RunCallWithResultAsync(new InvitationmanagementRestCall(request), cancellationToken);
        }

        public override Task SetEventRegistrationState(GUID registrationGuid, String registrationState, CancellationToken? cancellationToken = null)
        {
            // Event registrations are a gW module.
            throw new NotSupportedOnBackendException();
        }

        /// <summary>
        /// The server hands out a record's ETag unchanged in its synchronization records.
        /// </summary>
        public override string ConvertSyncRecordEtagToBackendRecordEtag(string syncRecordEtag)
        {
            // The ETag is returned unchanged, so an ETag from a sync record can be used directly
            // on backend calls.
            return syncRecordEtag;
        }
    }
}
