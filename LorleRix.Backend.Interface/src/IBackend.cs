/*
 * Declares the asynchronous contract of the server backend. It extends ICommonBackend, so an
 * implementation offers both the shared record operations and these server-only calls. Every
 * member declared here returns a Task. Most take an optional nullable CancellationToken that
 * defaults to null, but some take none and cannot be cancelled through this interface:
 * GetMapViewList, GetSalutation, GetAppIcon, GetLoginImage and GetLastLoginInformation among them.
 * Many getters accept a cachedEtag that defaults to null, and paged queries default to page 1. Map
 * calls come in two groups: those passing a MapViewSession object and those passing a plain string
 * session id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Http;
using VelreRa.Rest;
using VelreRa.Storage;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Maps;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Scripting;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Schema;

namespace LorleRix.Backend.Interface
{
    /// <summary>
    /// Operations of the server backend beyond the common ones: settings, metadata, users,
    /// maps, documents, distribution lists and the like.
    /// </summary>
    public interface IBackend : ICommonBackend
    {
        /// <summary>
        /// Returns an IViewObjectList, the same list type ICommonBackend.GetViewList returns for
        /// object types, and takes no arguments and no token.
        /// </summary>
        Task<IViewObjectList> GetMapViewList();

        /// <summary>
        /// Opening takes a parameters object and yields a MapViewSession, the type that
        /// CloseMapViewSession expects back.
        /// </summary>
        Task<MapViewSession> InitializeMapViewSession(MapViewSessionParameters mapViewSessionParameters);

        /// <summary>
        /// Closing takes a MapViewSession and also returns one, instead of completing with no
        /// value.
        /// </summary>
        Task<MapViewSession> CloseMapViewSession(MapViewSession mapViewSession);

        /// <summary>
        /// Both interval bounds are required DateTime values, while cachedEtag and
        /// cancellationToken are optional and default to null.
        /// </summary>
        Task<PublicHolidayCollection> GetPublicHolidays(
            DateTime startInterval,
            DateTime endInterval,
            string cachedEtag = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Notes are addressed by object type name plus GUID and come back as the same mime message
        /// type that SaveFormattedNotes accepts, so reading and saving share one representation.
        /// </summary>
        Task<ZaldetorMimeMessage> GetFormattedNotes(ObjectTypeName objectTypeName, GUID guid, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Takes only an object type name and no record GUID.
        /// </summary>
        Task<SyncInfo> GetSyncInfo(ObjectTypeName objectTypeName, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Creating and updating sync records return a DataObjectTag, like
        /// ICommonBackend.CreateDataObject and UpdateDataObject, but take neither a
        /// tagAsRecentlyUsed flag nor a cancellation token.
        /// </summary>
        Task<DataObjectTag> CreateSyncDataObject(IDataObject syncRecord);

        Task<DataObjectTag> UpdateSyncDataObject(IDataObject syncRecord);

        /// <summary>
        /// Paging defaults to page 1 with 50 entries per page, half the 100 used by the other paged
        /// calls in this interface; objectTypeNames defaults to null.
        /// </summary>
        Task<SmartSearchResult> SmartSearch(
            string searchTerm,
            IEnumerable<ObjectTypeName> objectTypeNames = null,
            int page = 1,
            int entriesPerPage = 50,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// CheckoutDocument and GenerateReport also write to an output file but complete with no
        /// value, whereas this returns an ICrossPlatformFile.
        /// </summary>
        Task<ICrossPlatformFile> DownloadReport(GUID gguid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Takes the whole data object instead of a type name and GUID, and offers no cancellation
        /// token.
        /// </summary>
        Task<DataObjectList> GetDuplicatedAddressCandidates(IDataObject dataObject);

        /// <summary>
        /// Unlike ICommonBackend.GetDossier, this takes only a GUID and no object type name.
        /// includeCorporateDossier has no default and must always be given.
        /// </summary>
        Task<DataObjectList> GetCollectionDossier(
            GUID gguid,
            bool includeCorporateDossier,
            IEnumerable<ObjectTypeName> objectTypes = null,
            string searchTerm = null,
            int page = 1,
            int entriesPerPage = 100,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// The view is named by a string id, and clusterLevel is nullable with a default of null.
        /// </summary>
        Task<GeoSessionDataList> OpenInitializeMapViewSession(string viewId, int? clusterLevel = null, CancellationToken? cancellationToken = null);

        /// <summary>
        /// The area is given as four separate doubles in the order top-left latitude, bottom-right
        /// latitude, top-left longitude, bottom-right longitude. A swapped pair still compiles, so
        /// argument order matters; named arguments avoid mistakes.
        /// </summary>
        Task<GeoSessionDataList> GetContactsInArea(
            string sessionId,
            double topLeftLatitude,
            double bottomRightLatitude,
            double topLeftLongitude,
            double bottomRightLongitude,
            int? zoomLevel = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Both the session and the tile are identified by strings, and the result has the same
        /// list type as GetProximityContacts.
        /// </summary>
        Task<ContactsInGeoTileList> GetContactsInGeoTile(string sessionId, string geoTileId, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Centre latitude, centre longitude and radius are each nullable and default to null, so
        /// any of them may be left out.
        /// </summary>
        Task<ContactsInGeoTileList> GetProximityContacts(
            string sessionId,
            double? searchCenterLatitude = null,
            double? searchCenterLongitude = null,
            double? searchRadius = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// All four inputs are plain strings with no defaults, and there is no cancellation token.
        /// </summary>
        Task<Salutation> GetSalutation(string name, string christianName, string preferredLanguage, string gender);

        Task<AddressTermSettings> GetLocalizedAddressTermSettings(string countryCode);

        /// <summary>
        /// The module is given as a plain string, not as an ObjectTypeName.
        /// </summary>
        Task<DataObjectList> GetSuggestionRecords(string module, CancellationToken? cancellationToken = null);

        Task<DataObjectList> GetProductVersions(GUID productGuid, CancellationToken? cancellationToken = null);

        /// <summary>
        /// This overload takes an explicit date range and a sequence of objects to exclude, each
        /// exclusion being a string-to-string dictionary. None of its parameters has a default, and
        /// it takes no token.
        /// </summary>
        Task<ConflictingItemsDictionary> GetConflictingItemsThroughSmartSearch(DateTime startDate, DateTime endDate, List<GUID> rightOwnerGuids, IEnumerable<ObjectTypeName> objectTypes, IEnumerable<Dictionary<string, string>> excludeObjects);

        /// <summary>
        /// This overload takes one data object in place of the date range and exclusion list.
        /// </summary>
        Task<ConflictingItemsDictionary> GetConflictingItemsThroughSmartSearch(IDataObject conflictingDataObject, List<GUID> rightOwnerGuids, IEnumerable<ObjectTypeName> objectTypes);

        /// <summary>
        /// Takes a date range, a sequence of int ids and an appointment GUID, all required.
        /// </summary>
        Task<DataObjectList> GetConflictingAppointments(DateTime startDate, DateTime endDate, IEnumerable<int> oIds, GUID appointmentGuid);

        /// <summary>
        /// scriptBundleRef and scriptBundleHash are both required; only cachedEtag and the token
        /// are optional.
        /// </summary>
        Task<ScriptLibraryList> GetScriptLibraries(
            string scriptBundleRef,
            string scriptBundleHash,
            string cachedEtag = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// CheckoutDocument, CheckinDocument and DiscardDocumentEdit all identify the document by
        /// its GUID.
        /// </summary>
        Task CheckoutDocument(GUID guid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null);

        /// <summary>
        /// The etag, file, extension and createNewVersion flag have no defaults and must all be
        /// supplied.
        /// </summary>
        Task CheckinDocument(
            GUID documentGuid,
            string etag,
            ICrossPlatformFile fileToCheckin,
            string fileExtension,
            bool createNewVersion,
            CancellationToken? cancellationToken = null);

        Task DiscardDocumentEdit(GUID documentGuid, CancellationToken? cancellationToken = null);

        Task<TagList> GetTags(
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Unlike most members, cancellationToken has no default here and must be passed, even if
        /// only as null.
        /// </summary>
        Task<DataObjectList> GetListForLocation(string sessionId, string tileId, string clusterCategory, string orderBy, CancellationToken? cancellationToken);

        /// <summary>
        /// The parameter is the LoginData type, not the ILoginData interface held by the HTTP
        /// executors.
        /// </summary>
        Task Checklogin(LoginData loginData, string deviceId, CancellationToken? cancellationToken = null);

        Task<CurrentUserObject> GetUserSelf(string cachedEtag = null, CancellationToken? cancellationToken = null);

        /// <summary>
        /// The ETag argument comes after the cancellation token here, unlike cachedEtag elsewhere.
        /// A positional call that wants it must therefore supply the token first; named arguments
        /// avoid this.
        /// </summary>
        Task<StreamWithETag> GetUserImage(GUID guid, int? imageSize = null, CancellationToken? cancellationToken = null, string ifNoneMatchETag = null);

        /// <summary>
        /// CreateLink and DeleteLink share one parameter list: a source given by type name and
        /// GUID, plus a LinkTarget.
        /// </summary>
        Task CreateLink(
            ObjectTypeName sourceObjectTypeName,
            GUID sourceGuid,
            LinkTarget linkTarget,
            CancellationToken? cancellationToken = null);

        Task DeleteLink(
            ObjectTypeName sourceObjectTypeName,
            GUID sourceGuid,
            LinkTarget linkTarget,
            CancellationToken? cancellationToken = null);

        Task<ServerVersionInformation> GetServerVersionInformation(CancellationToken? cancellationToken = null);

        Task<ReportTemplateList> GetReportTemplates(ObjectTypeName objectTypeName);

        Task<ServerSupportedLanguageList> GetServerSupportedLanguages(CancellationToken? cancellationToken = null);

        /// <summary>
        /// Both GUIDs are passed as strings rather than the GUID type used elsewhere, so they are
        /// not type-checked as GUIDs.
        /// </summary>
        Task GenerateReport(
            string dataObjectGuid,
            string templateGuid,
            ICrossPlatformFile outputFile,
            CancellationToken? cancellationToken = null);

        Task<AddressFieldRelationList> GetAddressFieldRelations(string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<GeneralSettingsObject> GetGeneralSettings(string cachedEtag = null, CancellationToken? cancellationToken = null);

        /// <summary>
        /// includePlusInfo defaults to false and comes before cachedEtag, so a positional call that
        /// only wants an etag must pass the flag first.
        /// </summary>
        Task<DossierSettingsObject> GetDossierSettings(bool includePlusInfo = false, string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<SmartSearchSettingsObject> GetSmartSearchSettings(string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<ServerProperties> LoadServerProperties(IEnumerable<string> propertyGroups, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Takes the content as a Stream plus its extension, completes with a GUID, and has no mime
        /// type parameter, unlike UploadAddressImage.
        /// </summary>
        Task<GUID> UploadFile(Stream streamToUpload, string fileExtension, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Besides the image stream and mime type, this requires the address record's ETag, which
        /// has no default.
        /// </summary>
        Task UploadAddressImage(
            GUID guid,
            Stream streamToUpload,
            string mimeType,
            string eTagOfAddressRecord,
            CancellationToken? cancellationToken = null);

        Task SaveFormattedNotes(
            ObjectTypeName objectTypeName,
            GUID guid,
            ZaldetorMimeMessage zaldetorMimeMessage,
            CancellationToken? cancellationToken = null);

        Task<PrimaryLinkParentList> GetPrimaryLinkParents(
            ObjectTypeName objectTypeName,
            GUID guid,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Returns the IDataObjectList interface type, whereas the distribution list queries below
        /// return the concrete DataObjectList.
        /// </summary>
        Task<IDataObjectList> GetProductCatalog(
            string searchTerm = "",
            int page = 1,
            int entriesPerPage = 100,
            string orderBy = "",
            TeamFilter teamFilter = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// The three distribution list queries share the same trailing parameters: query, paging
        /// defaulting to page 1 of 100, fields, team filter and token. They differ in scope: one
        /// list, one address, or all lists.
        /// </summary>
        Task<DataObjectList> GetAddressesForDistributionListAsync(
            GUID guid,
            string serachTerm = null,
            Query query = null,
            int page = 1,
            int entriesPerPage = 100,
            IEnumerable<string> fields = null,
            TeamFilter teamFilter = null,
            CancellationToken? cancellationToken = null);

        Task<DataObjectList> GetDistributionListsForAddressAsync(
            GUID addressGuid,
            string searchTerm = null,
            Query query = null,
            int page = 1,
            int entriesPerPage = 100,
            IEnumerable<string> fields = null,
            TeamFilter teamFilter = null,
            CancellationToken? cancellationToken = null);

        Task<DataObjectList> GetAllDistributionListsAsync(
            string searchTerm = null,
            Query query = null,
            int page = 1,
            int entriesPerPage = 100,
            IEnumerable<string> fields = null,
            TeamFilter teamFilter = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Adding takes the addresses either as a sequence or as a params array, so single GUIDs
        /// can be passed directly.
        /// </summary>
        Task AddAddressToDistributionList(GUID distributionListGuid, IEnumerable<GUID> addressGuids);

        /// <summary>
        /// A call passing one IEnumerable&lt;GUID&gt; binds to the other overload, because a
        /// sequence does not convert to GUID.
        /// </summary>
        Task AddAddressToDistributionList(GUID distributionListGuid, params GUID[] addressGuids);

        /// <summary>
        /// Removal takes one address GUID at a time, unlike the adding overloads.
        /// </summary>
        Task DeleteAddressFromDistributionList(GUID distributionListGuid, GUID addressGuid);

        /// <summary>
        /// Templates are listed per record by type name and GUID; CreateSurvey takes a record GUID
        /// together with a template GUID.
        /// </summary>
        Task<IDataObjectList> GetSurveyTemplates(ObjectTypeName objectTypeName, GUID guid, CancellationToken? cancellationToken = null);

        Task CreateSurvey(GUID dataObjectGuid, GUID surveyTemplateGuid, CancellationToken? cancellationToken = null);

        Task<Schema> GetSchema(ObjectTypeName objectTypeName, CancellationToken? cancellationToken = null);

        Task<DataObjectDescription> GetDescription(ObjectTypeName objectType, CancellationToken? cancellationToken = null);

        /// <summary>
        /// whitelistedApps has no default and must always be given.
        /// </summary>
        Task<AppsJson> GetApps(IEnumerable<string> whitelistedApps, string cachedEtag = null, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Icon size is given as width and height ints, with no cancellation token.
        /// </summary>
        Task<Stream> GetAppIcon(string appId, int width, int height);

        /// <summary>
        /// Uses the same width and height pair as GetAppIcon, adds an icon type, and accepts a
        /// token.
        /// </summary>
        Task<Stream> GetObjectTypeIcon(
            ObjectTypeName objectTypeName,
            ObjectTypeIconType iconType,
            int width,
            int height,
            CancellationToken? cancellationToken = null);

        Task<Stream> GetLoginImage(string name);

        /// <summary>
        /// GetUsers, GetGroups and GetResources each come in two overloads. One takes only
        /// cachedEtag and a token; the other also takes a required list of object type names for
        /// foreign edit permissions.
        /// </summary>
        Task<PermissionOwnerList<GroupObject>> GetGroups(
            List<ObjectTypeName> foreignEditPermissionsForObjectType,
            string cachedEtag = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// A call with no arguments binds to this overload, because the other GetUsers overload
        /// requires the object type list; the same holds for GetGroups and GetResources.
        /// </summary>
        Task<PermissionOwnerList<UserObject>> GetUsers(string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<PermissionOwnerList<UserObject>> GetUsers(
            List<ObjectTypeName> foreignEditPermissionsForObjectType,
            string cachedEtag = null,
            CancellationToken? cancellationToken = null);

        Task<PermissionOwnerList<GroupObject>> GetGroups(string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<PermissionOwnerList<ResourceObject>> GetResources(string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<PermissionOwnerList<ResourceObject>> GetResources(
            List<ObjectTypeName> foreignEditPermissionsForObjectType,
            string cachedEtag = null,
            CancellationToken? cancellationToken = null);

        Task<LoginInformationObject> GetLastLoginInformation();

        /// <summary>
        /// Metadata is requested for several object types in one call.
        /// </summary>
        Task<Metadata> GetMetadata(IEnumerable<ObjectTypeName> objectTypeNames, string cachedEtag = null, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Groups records of one type by a field with an aggregation; queryFilter and teamFilter
        /// default to null.
        /// </summary>
        Task<GroupedValueList> GetGroupedDataObjects(
            ObjectTypeName objectTypeName,
            FieldName groupByField,
            GroupedValueAggregation aggregation,
            IQueryFilter queryFilter = null,
            TeamFilter teamFilter = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Adds the linked-to type, its GUID and the link attribute strings, all required, ahead of
        /// the same optional filters as GetGroupedDataObjects.
        /// </summary>
        Task<GroupedValueList> GetGroupedLinkedDataObjects(
            ObjectTypeName objectTypeName,
            FieldName groupByField,
            GroupedValueAggregation aggregation,
            ObjectTypeName linkedToType,
            GUID linkedToGguid,
            IEnumerable<string> linkAttributes,
            IQueryFilter queryFilter = null,
            TeamFilter teamFilter = null,
            CancellationToken? cancellationToken = null);
    }
}
