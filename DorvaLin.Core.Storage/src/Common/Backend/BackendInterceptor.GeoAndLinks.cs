/*
 * Forwards the geo, name-guessing, product, calendar, document, link, report and settings calls of
 * the backend interfaces to the wrapped _onlineBackend. Each method awaits one call and returns
 * its result unchanged. No method here reads or changes other state, caches, retries or checks
 * arguments, so callers see exactly what _onlineBackend does, including its exceptions and
 * cancellation handling. Methods marked virtual let a derived interceptor step in before the
 * online call. The non-virtual ones cannot be overridden by a subclass.
 */
using VelreRa.Storage;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Maps;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public abstract partial class BackendInterceptor : LorleRix.Backend.IBackend, LorleRix.Backend.ICommonBackend, LorleRix.Backend.IMetadataBackend
    {

        /// <summary>
        /// Pass-through to the wrapped backend: all arguments and the result go through unchanged,
        /// and any exception from _onlineBackend surfaces to the caller through the await. Coordinates
        /// are passed as corner values only, so the argument order here must match the backend
        /// signature exactly, since all four are doubles and a swap would still compile.
        /// </summary>
        public async Task<GeoSessionDataList> GetContactsInArea(string sessionId, double topLeftLatitude, double bottomRightLatitude, double topLeftLongitude, double bottomRightLongitude, int? zoomLevel = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetContactsInArea(sessionId, topLeftLatitude, bottomRightLatitude, topLeftLongitude, bottomRightLongitude, zoomLevel, cancellationToken);
        }

        /// <summary>
        /// Takes a tile identifier instead of corner coordinates. The id string is forwarded as
        /// given, so its format and the handling of a null or unknown id are left to
        /// _onlineBackend.
        /// </summary>
        public async Task<ContactsInGeoTileList> GetContactsInGeoTile(string sessionId, string geoTileId, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetContactsInGeoTile(sessionId, geoTileId, cancellationToken);
        }

        /// <summary>
        /// All three search values are nullable and default to null. The nulls are passed on rather
        /// than replaced, so leaving out the center or the radius leaves the choice of search area
        /// to _onlineBackend.
        /// </summary>
        public async Task<ContactsInGeoTileList> GetProximityContacts(string sessionId, double? searchCenterLatitude = null, double? searchCenterLongitude = null, double? searchRadius = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetProximityContacts(sessionId, searchCenterLatitude, searchCenterLongitude, searchRadius, cancellationToken);
        }

        /// <summary>
        /// Unlike most methods here, cancellationToken has no default, so callers must supply it,
        /// though null is accepted because the type is nullable.
        /// </summary>
        public async Task<GuessedGender> GuessGender(string christianName, CancellationToken? cancellationToken)
        {
            return await _onlineBackend.GuessGender(christianName, cancellationToken);
        }

        public async Task<GuessedSalutation> GuessSalutation(IDataObject dataObject, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GuessSalutation(dataObject, cancellationToken);
        }

        /// <summary>
        /// Takes no cancellation token, so this call cannot be cancelled through this layer. The
        /// four leading parameters are all strings and bound by position, so swapping two of them
        /// at a call site would still compile.
        /// </summary>
        public async Task<GuessedGenderAndSalutation> GuessGenderAndSalutation(string name, string christianName, string preferredLanguage, string gender, string namePrefix = null)
        {
            return await _onlineBackend.GuessGenderAndSalutation(name, christianName, preferredLanguage, gender, namePrefix);
        }

        public async Task<SalutationsCollection> GetSalutationsForCountry(string countryCode, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetSalutationsForCountry(countryCode, cancellationToken);
        }

        public async Task<DataObjectList> GetSuggestionRecords(string module, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetSuggestionRecords(module, cancellationToken);
        }

        public async Task<DataObjectList> GetProductVersions(GUID productGuid, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetProductVersions(productGuid, cancellationToken);
        }

        /// <summary>
        /// page starts at 1 and entriesPerPage defaults to 100. C# binds default values at compile
        /// time from the static type of the call, so a call made through an interface uses the
        /// interface's defaults, not these.
        /// </summary>
        public async Task<DataObjectList> GetProductPrices(GUID productGuid, int page = 1, int entriesPerPage = 100, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetProductPrices(productGuid, page, entriesPerPage, cancellationToken);
        }

        /// <summary>
        /// The three sequences are handed over as the same IEnumerable instances without being
        /// enumerated here. A lazily evaluated sequence is therefore first evaluated inside
        /// _onlineBackend.
        /// </summary>
        public async Task<ConflictingItemsDictionary> ExecuteFreeBusySearch(DateTime startTime, DateTime endTime, IEnumerable<GUID> permissionOwnerGuids, IEnumerable<ObjectTypeName> objectTypeNamesToSearch, IEnumerable<DataObjectTag> excludedObjects, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.ExecuteFreeBusySearch(startTime, endTime, permissionOwnerGuids, objectTypeNamesToSearch, excludedObjects, cancellationToken);
        }

        /// <summary>
        /// Permission owners are given as int ids here, while ExecuteFreeBusySearch takes GUIDs, so
        /// callers need the matching identifier kind for each method.
        /// </summary>
        public async Task<DataObjectList> GetConflictingAppointments(DateTime startTime, DateTime endTime, IEnumerable<int> permissionOwnerIds, GUID excludedAppointmentGuid, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetConflictingAppointments(startTime, endTime, permissionOwnerIds, excludedAppointmentGuid, cancellationToken);
        }

        /// <summary>
        /// Checkout, checkin and discard make up the document edit calls. This layer keeps no
        /// record of which documents are checked out, so pairing a checkout with a later checkin or
        /// discard rests with the caller and _onlineBackend.
        /// </summary>
        public async Task CheckoutDocument(GUID guid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
        {
            await _onlineBackend.CheckoutDocument(guid, outputFile, cancellationToken);
        }

        /// <summary>
        /// Of the three document edit methods only checkin is virtual. A derived interceptor can
        /// therefore replace the upload step while checkout and discard still go straight to
        /// _onlineBackend. The etag is forwarded untouched.
        /// </summary>
        public async virtual Task CheckinDocument(GUID documentGuid, string etag, ICrossPlatformFile fileToCheckin, string fileExtension, bool createNewVersion, CancellationToken? cancellationToken = null)
        {
            await _onlineBackend.CheckinDocument(documentGuid, etag, fileToCheckin, fileExtension, createNewVersion, cancellationToken);
        }

        public async Task DiscardDocumentEdit(GUID documentGuid, CancellationToken? cancellationToken = null)
        {
            await _onlineBackend.DiscardDocumentEdit(documentGuid, cancellationToken);
        }

        public async virtual Task<DataObjectList> GetListForLocation(string sessionId, string tileId, string clusterCategory, string orderBy, bool includeDeactivatedContacts = false, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetListForLocation(sessionId, tileId, clusterCategory, orderBy, includeDeactivatedContacts, cancellationToken);
        }

        /// <summary>
        /// limit defaults to 100 and fields to null. A null fields value is forwarded, not replaced
        /// by an empty collection, so _onlineBackend decides what a request without a field list
        /// returns.
        /// </summary>
        public async virtual Task<DataObjectList> GetDataObjectsByInterval(ObjectTypeName objectTypeName, DateTime intervalStartTime, DateTime intervalEndTime, string orderByField, int limit = 100, IReadOnlyCollection<FieldName> fields = null, TeamFilter teamFilter = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetDataObjectsByInterval(objectTypeName, intervalStartTime, intervalEndTime, orderByField, limit, fields, teamFilter, cancellationToken);
        }

        /// <summary>
        /// The two GetLinkedDataObjects overloads differ only in taking one sourceGuid or a
        /// collection of sourceGuids. Each forwards its other thirteen arguments in the same order,
        /// so keeping them consistent means changing both signatures and both forwarded calls
        /// together.
        /// </summary>
        public async virtual Task<IDataObjectList> GetLinkedDataObjects(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null, Query query = null, string searchTerm = null, IReadOnlyCollection<SmartTag> smartTags = null, int page = 1, int entriesPerPage = 100, IReadOnlyCollection<FieldName> fields = null, bool needsLinkAttributes = false, bool excludePrivateForeignRecords = false, bool includeUncommittedRecords = false, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetLinkedDataObjects(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescriptions, query, searchTerm, smartTags, page, entriesPerPage, fields, needsLinkAttributes, excludePrivateForeignRecords, includeUncommittedRecords, cancellationToken);
        }

        /// <summary>
        /// GUID and IReadOnlyCollection&lt;GUID&gt; are distinct parameter types, so overload
        /// resolution picks this version when a collection is passed as the second argument.
        /// </summary>
        public async virtual Task<IDataObjectList> GetLinkedDataObjects(ObjectTypeName sourceObjectTypeName, IReadOnlyCollection<GUID> sourceGuids, ObjectTypeName targetObjectTypeName, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null, Query query = null, string searchTerm = null, IReadOnlyCollection<SmartTag> smartTags = null, int page = 1, int entriesPerPage = 100, IReadOnlyCollection<FieldName> fields = null, bool needsLinkAttributes = false, bool excludePrivateForeignRecords = false, bool includeUncommittedRecords = false, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetLinkedDataObjects(sourceObjectTypeName, sourceGuids, targetObjectTypeName, linkQueryDescriptions, query, searchTerm, smartTags, page, entriesPerPage, fields, needsLinkAttributes, excludePrivateForeignRecords, includeUncommittedRecords, cancellationToken);
        }

        /// <summary>
        /// GetUserSelf and the settings and version methods below take an optional cachedEtag that
        /// defaults to null and is passed through unchanged. No cached copy is kept in this layer,
        /// so reusing an earlier result depends on the caller holding it.
        /// </summary>
        public async virtual Task<CurrentUserObject> GetUserSelf(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetUserSelf(cachedEtag, cancellationToken);
        }

        /// <summary>
        /// Here the ETag parameter comes after cancellationToken, unlike the cachedEtag methods,
        /// and is named ifNoneMatchETag. The forwarded call keeps the same order.
        /// </summary>
        public async virtual Task<BinaryResponse> GetUserImage(GUID guid, int? imageSize = null, CancellationToken? cancellationToken = null, string ifNoneMatchETag = null)
        {
            return await _onlineBackend.GetUserImage(guid, imageSize, cancellationToken, ifNoneMatchETag);
        }

        /// <summary>
        /// maxWidth and maxHeight default to null and are forwarded as null. The image is written
        /// to outputFile rather than returned, so the Task carries no result.
        /// </summary>
        public async virtual Task DownloadDataObjectImage(ObjectTypeName objectTypeName, GUID guid, ICrossPlatformFile outputFile, int? maxWidth = null, int? maxHeight = null, CancellationToken? cancellationToken = null)
        {
            await _onlineBackend.DownloadDataObjectImage(objectTypeName, guid, outputFile, maxWidth, maxHeight, cancellationToken);
        }

        /// <summary>
        /// CreateLink and DeleteLink each handle a single link per call. SaveLinks takes both lists
        /// in one call instead.
        /// </summary>
        public async virtual Task CreateLink(LinkObject linkToCreate, CancellationToken? cancellationToken = null)
        {
            await _onlineBackend.CreateLink(linkToCreate, cancellationToken);
        }

        public async virtual Task DeleteLink(LinkObject linkToDelete, CancellationToken? cancellationToken = null)
        {
            await _onlineBackend.DeleteLink(linkToDelete, cancellationToken);
        }

        public async virtual Task<LinkObjectList> GetLinks(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName, LinkQueryDescription linkQueryDescription, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetLinks(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescription, cancellationToken);
        }

        /// <summary>
        /// Creations and deletions are forwarded together in one call. Nothing here checks the two
        /// collections, so an empty or null list is handled by _onlineBackend.
        /// </summary>
        public async virtual Task SaveLinks(IReadOnlyCollection<LinkObject> linksToCreate, IReadOnlyCollection<LinkObject> linksToDelete, CancellationToken? cancellationToken = null)
        {
            await _onlineBackend.SaveLinks(linksToCreate, linksToDelete, cancellationToken);
        }

        public async virtual Task<ServerVersionInformation> GetServerVersionInformation(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetServerVersionInformation(cachedEtag, cancellationToken);
        }

        /// <summary>
        /// Takes no cancellation token and is not virtual, unlike its neighbours. It can therefore
        /// be neither cancelled nor overridden through this layer.
        /// </summary>
        public async Task<ReportTemplateList> GetReportTemplates(ObjectTypeName objectTypeName)
        {
            return await _onlineBackend.GetReportTemplates(objectTypeName);
        }

        public async virtual Task<ServerSupportedLanguageList> GetServerSupportedLanguages(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetServerSupportedLanguages(cachedEtag, cancellationToken);
        }

        /// <summary>
        /// dataObjectGuid and templateGuid are plain strings here, not GUID values as in most other
        /// methods, so they reach _onlineBackend without any format check. By default metadata and
        /// content are requested and document GUIDs are not.
        /// </summary>
        public async Task GenerateReport(string dataObjectGuid, string templateGuid, ICrossPlatformFile outputFile, bool requestDocumentGuids = false, bool requestMetadata = true, bool requestContent = true, IReadOnlyCollection<FieldName> requestedFields = null, CancellationToken? cancellationToken = null)
        {
            await _onlineBackend.GenerateReport(dataObjectGuid, templateGuid, outputFile, requestDocumentGuids, requestMetadata, requestContent, requestedFields, cancellationToken);
        }

        public async virtual Task<AddressFieldRelationList> GetAddressFieldRelations(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetAddressFieldRelations(cachedEtag, cancellationToken);
        }

        public async virtual Task<GeneralSettingsObject> GetGeneralSettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetGeneralSettings(cachedEtag, cancellationToken);
        }

        /// <summary>
        /// includePlusInfo is the first parameter and a bool, so a caller supplying only an etag
        /// must pass it as a named argument.
        /// </summary>
        public async virtual Task<DossierSettingsObject> GetDossierSettings(bool includePlusInfo = false, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetDossierSettings(includePlusInfo, cachedEtag, cancellationToken);
        }

    }
}
