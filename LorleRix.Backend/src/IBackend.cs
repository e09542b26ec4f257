using VelreRa.Data;
using VelreRa.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;
using LorleRix.DomainEntity.Crafty.Icons;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Journal;
using LorleRix.DomainEntity.Maps;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Recurrences;
using LorleRix.DomainEntity.Tagging;
using IStreamProvider = VelreRa.Data.IStreamProvider;

namespace LorleRix.Backend
{
	/// <summary>
	/// Server operations on top of the common and metadata members. Most calls take an optional
	/// CancellationToken, and list calls page from 1.
	/// </summary>
	public interface IBackend : ICommonBackend, IMetadataBackend
	{
		/// <summary>
		/// Öffnet eine MapView und gibt eine Liste der Cluster-Parameter zurück
		/// </summary>
		/// <returns></returns>
		Task<IViewObjectList> GetMapViewList();

		/// <summary>
		/// Creates a new MapViewSession on the server and returns it (the session on the server is then Initialized). 
		/// This session is required for fast contact list retrieval.
		/// </summary>
		/// <param name="mapViewSessionParameters"></param>
		/// <returns></returns>
		Task<MapViewSession> InitializeMapViewSession(MapViewSessionParameters mapViewSessionParameters);

		/// <summary>
		/// Closes a mapviews session on the server - releasing the ressources.
		/// </summary>
		/// <param name="mapViewSession"></param>
		/// <returns></returns>
		Task<MapViewSession> CloseMapViewSession(MapViewSession mapViewSession);

		/// <summary>
		/// Erzeugt einen synchronisierbaren Datenobjekt-Datensatz.
		/// </summary>
		/// <param name="syncDataObject"></param>
		/// <returns></returns>
		Task<DataObjectTag> CreateSyncDataObject(IDataObject syncDataObject, bool tagAsRecentlyUsed = false);

		/// <summary>
		/// Aktualisiert einem synchronisierbaren Datenobjekt-Datensatz.
		/// </summary>
		/// <param name="syncDataObject"></param>
		/// <returns></returns>
		Task<DataObjectTag> UpdateSyncDataObject(IDataObject syncDataObject, bool tagAsRecentlyUsed = false);

		/// <summary>
		/// SmartSearch Stichwortsuche
		/// </summary>
		/// <param name="searchTerm"></param>
		/// <param name="page"></param>
		/// <param name="entriesPerPage"></param>
		/// <returns></returns>
		Task<SmartSearchResult> SmartSearch(
			string searchTerm,
			IEnumerable<ObjectTypeName> objectTypeNames = null,
			int page = 1,
			int entriesPerPage = 50,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// FolderView
		/// </summary>
		/// <param name="sessionId"></param>
		/// <param name="tileId"></param>
		/// <param name="clusterCategory"></param>
		/// <param name="orderBy"></param>
		/// <returns></returns>
		Task<DataObjectList> GetListForLocation(
			string sessionId,
			string tileId,
			string clusterCategory,
			string orderBy,
			bool includeDeactivatedContacts = false,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Gibt das eingestellte Nutzerbild in skalierter Form zurück.
		/// </summary>
		/// <returns></returns>
		/// <exception cref="NotFoundException">Returned if the image cannot be found.</exception>
		Task<BinaryResponse> GetUserImage(
			GUID guid,
			int? imageSize = null,
			CancellationToken? cancellationToken = null,
			string ifNoneMatchETag = null
		);

		/// <summary>
		/// Ruft eine RUle-gefilterte Liste von DocxVorlagen ab
		/// </summary>
		/// <param name="objectTypeName">Object Type</param>
		/// <exception cref="PermissionDeniedException">Returned if the session is invalid</exception>
		/// <returns>Eine Liste von DocxVorlagen</returns>
		Task<ReportTemplateList> GetReportTemplates(ObjectTypeName objectTypeName);

		/// <summary>
		/// Writes the generated report to outputFile. The request flags choose what the server
		/// includes: document GUIDs, metadata and content. requestedFields null means no field list
		/// is sent.
		/// </summary>
		Task GenerateReport(
			string dataObjectGuid,
			string templateGuid,
			ICrossPlatformFile outputFile,
			bool requestDocumentGuids = false,
			bool requestMetadata = true,
			bool requestContent = true,
			IReadOnlyCollection<FieldName> requestedFields = null,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Returns the GUID under which the uploaded file can be referenced by later calls.
		/// fileExtension describes the content type of the stream.
		/// </summary>
		Task<GUID> UploadFile(IStreamProvider streamProvider, string fileExtension, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Writes the file stored on the data object to outputFile. The caller owns the output
		/// file.
		/// </summary>
		Task DownloadDataObjectFile(
			ObjectTypeName objectTypeName,
			GUID gguid,
			ICrossPlatformFile outputFile,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Gibt die Ruleauflösung für ein Dokument zurück.
		/// </summary>
		/// <param name="objectTypeName"></param>
		/// <param name="guid"></param>
		/// <returns>A data object list containing the survey templates</returns>
		/// <exception cref="BadRequestException">Returned if the data object does not exist or the client does not have the necessary rights to access it</exception>
		Task<IDataObjectList> GetSurveyTemplates(ObjectTypeName objectTypeName, GUID guid, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Erstellt eine neue Befragung anhand der Vorlage gegen das übergebene Datenobjekt.
		/// </summary>
		/// <param name="dataObjectGuid">The data object for which the survey is intended</param>
		/// <param name="surveyTemplateGuid">The template guid to clone</param>
		/// <exception cref="BadRequestException">Returned if a required parameter is missing</exception>
		Task CreateSurvey(GUID dataObjectGuid, GUID surveyTemplateGuid, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Holt Informationen zum letztem Login
		/// </summary>
		Task<LoginInformationObject> GetLastLoginInformation();

		/// <summary>
		/// eTagOfAddressRecord is the etag of the address record, not of the image, so the upload
		/// is tied to the address version the caller holds. mimeType should describe the stream
		/// contents.
		/// </summary>
		Task UploadAddressImage(GUID guid, IStreamProvider streamProvider, string mimeType, string eTagOfAddressRecord, CancellationToken? cancellationToken = null);
		/// <summary>
		/// Removes the contact image of the address with the given GUID; unlike the upload, no etag
		/// is passed.
		/// </summary>
		Task DeleteAddressImage(GUID guid, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Returns the raw formatted content of one field as binary data, not as a plain field
		/// value.
		/// </summary>
		Task<BinaryResponse> GetFormattedFieldContent(ObjectTypeName objectTypeName, GUID guid, FieldName fieldName, CancellationToken? cancellationToken = null);

		/// <summary>
		/// etag must be the one read together with the current content, so the update is tied to
		/// the version the caller last saw. The stream provider supplies the new content and may be
		/// read when the request is sent.
		/// </summary>
		Task UpdateFormattedFieldContent(
			ObjectTypeName objectTypeName,
			GUID guid,
			FieldName fieldName,
			IStreamProvider contentStreamProvider,
			string etag,
			CancellationToken? cancellationToken = null
		);

		/*
		 * My Group Aggregation
		 */

		/// <summary>
		/// Aggregates the passed field using the passed aggregation while grouping them by the passed field.
		/// </summary>
		/// <param name="objectTypeName">The type of the data objects to aggregate</param>
		/// <param name="aggregationFieldName">The field to aggregate</param>
		/// <param name="aggregation">The aggregation to use</param>
		/// <param name="groupByFieldName">The field to use for grouping</param>
		/// <param name="query">Optional query to filter the data objects to aggregate</param>
		/// <param name="excludePrivateForeignRecords"></param>
		/// <param name="cancellationToken"></param>
		/// <returns>A list of grouped values</returns>
		Task<GroupedValueList> GetAggregatedDataObjects(
			ObjectTypeName objectTypeName,
			FieldName aggregationFieldName,
			GroupedValueAggregation aggregation,
			FieldName groupByFieldName,
			Query query = null,
			bool excludePrivateForeignRecords = false,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Aggregates the passed field using the passed aggregation while grouping them by the filters as described by the passed grouping filters.
		/// </summary>
		/// <param name="objectTypeName">The type of the data objects to aggregate</param>
		/// <param name="aggregationFieldName">The field to aggregate</param>
		/// <param name="aggregation">The aggregation to use</param>
		/// <param name="groupFilters">The filters to use for grouping the data objects</param>
		/// <param name="query">Optional query to filter the data objects to aggregate</param>
		/// <param name="excludePrivateForeignRecords"></param>
		/// <param name="cancellationToken"></param>
		/// <returns>A list of grouped values</returns>
		Task<GroupedValueList> GetAggregatedDataObjects(
			ObjectTypeName objectTypeName,
			FieldName aggregationFieldName,
			GroupedValueAggregation aggregation,
			IReadOnlyCollection<IQueryFilter> groupFilters,
			Query query = null,
			bool excludePrivateForeignRecords = false,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Has the same effect as <see cref="GetAggregatedDataObjects(ObjectTypeName,FieldName,GroupedValueAggregation,FieldName,Query,bool,CancellationToken?)"/>,
		/// but narrows the data objects to aggregate by relations to another data object
		/// </summary>
		/// <param name="objectTypeName">The type of the data objects to aggregate</param>
		/// <param name="aggregationFieldName">The field to aggregate</param>
		/// <param name="aggregation">The aggregation to use</param>
		/// <param name="groupByFieldName">The field to use for grouping</param>
		/// <param name="linkedToType">The type of linked data object</param>
		/// <param name="linkedToGguid">The GGUID of linked data object</param>
		/// <param name="linkQueryDescriptions">List of additional values describing the relations</param>
		/// <param name="query">Optional query to filter the data objects to aggregate</param>
		/// <param name="excludePrivateForeignRecords"></param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		Task<GroupedValueList> GetAggregatedLinkedDataObjects(
			ObjectTypeName objectTypeName,
			FieldName aggregationFieldName,
			GroupedValueAggregation aggregation,
			FieldName groupByFieldName,
			ObjectTypeName linkedToType,
			GUID linkedToGguid,
			IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null,
			Query query = null,
			bool excludePrivateForeignRecords = false,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Has the same effect as <see cref="GetAggregatedDataObjects(ObjectTypeName,FieldName,GroupedValueAggregation,IReadOnlyCollection{IQueryFilter},Query,bool,CancellationToken?)"/>,
		/// but narrows the data objects to aggregate by relations to another data object
		/// </summary>
		/// <param name="objectTypeName">The type of the data objects to aggregate</param>
		/// <param name="aggregationFieldName">The field to aggregate</param>
		/// <param name="aggregation">The aggregation to use</param>
		/// <param name="groupFilters">The filters to use for grouping the data objects</param>
		/// <param name="linkedToType">The type of linked data object</param>
		/// <param name="linkedToGguid">The GGUID of linked data object</param>
		/// <param name="linkQueryDescriptions">List of additional values describing the relations</param>
		/// <param name="query">Optional query to filter the data objects to aggregate</param>
		/// <param name="excludePrivateForeignRecords"></param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		Task<GroupedValueList> GetAggregatedLinkedDataObjects(
			ObjectTypeName objectTypeName,
			FieldName aggregationFieldName,
			GroupedValueAggregation aggregation,
			IReadOnlyCollection<IQueryFilter> groupFilters,
			ObjectTypeName linkedToType,
			GUID linkedToGguid,
			IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null,
			Query query = null,
			bool excludePrivateForeignRecords = false,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Allows only admins.
		/// 
		/// It will change passwords!
		/// </summary>
		/// <param name="mappingsFile"></param>
		/// <param name="contactsCsvFile"></param>
		/// <param name="createPrivateRecords"></param>
		/// <param name="createPublicRecords"></param>
		/// <param name="usersWithFullAccess"></param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		Task<AddressImportResult> ImportContacts(
			ICrossPlatformFile mappingsFile,
			ICrossPlatformFile contactsCsvFile,
			string keyword,
			bool createPrivateRecords,
			bool createPublicRecords,
			IReadOnlyCollection<int> usersWithFullAccess,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Returns a raw Stream; the caller owns it and must dispose it.
		/// </summary>
		Task<Stream> GetLoginImage(string name);

		/// <summary>
		/// 
		/// </summary>
		/// <param name="gguid"></param>
		/// <param name="includeCorporateDossier"></param>
		/// <param name="objectTypes">The list of objects you want to get</param>
		/// <param name="searchTerm"></param>
		/// <param name="page"></param>
		/// <param name="entriesPerPage"></param>
		/// <param name="cancellationToken"></param>
		/// <returns>A DataObjectList that has the pagination results of the dossier</returns>
		Task<DataObjectList> GetCollectionDossier(
			GUID gguid,
			bool includeCorporateDossier,
			IEnumerable<ObjectTypeName> objectTypes = null,
			string searchTerm = null,
			int page = 1,
			int entriesPerPage = 100,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Opens a session for maps
		/// </summary>
		/// <param name="clusterLevel"></param>
		/// <param name="viewId"></param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		Task<GeoSessionDataList> OpenInitializeMapViewSession(
			string viewId,
			int? clusterLevel = null,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Both latitude bounds come before both longitude bounds, so the argument order is not
		/// corner by corner; swapping them silently queries another area. sessionId comes from an
		/// open map view session.
		/// </summary>
		Task<GeoSessionDataList> GetContactsInArea(
			string sessionId,
			double topLeftLatitude,
			double bottomRightLatitude,
			double topLeftLongitude,
			double bottomRightLongitude,
			int? zoomLevel = null,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// geoTileId names a tile from the same map session given by sessionId.
		/// </summary>
		Task<ContactsInGeoTileList> GetContactsInGeoTile(string sessionId, string geoTileId, CancellationToken? cancellationToken = null);

		/// <summary>
		/// All three search parameters are optional and nullable; they describe one circle, so they
		/// are meant to be passed together.
		/// </summary>
		Task<ContactsInGeoTileList> GetProximityContacts(
			string sessionId,
			double? searchCenterLatitude = null,
			double? searchCenterLongitude = null,
			double? searchRadius = null,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Guesses the gender from a first name alone. GuessGenderAndSalutation takes more name
		/// parts and returns both results.
		/// </summary>
		Task<GuessedGender> GuessGender(string christianName, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Reads the name fields from the given data object rather than from separate strings.
		/// </summary>
		Task<GuessedSalutation> GuessSalutation(IDataObject dataObject, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Guesses the gender and the salutation from the given parameters.
		/// </summary>
		/// <param name="name">The last name of the person</param>
		/// <param name="christianName">The first name of the person</param>
		/// <param name="preferredLanguage">The preferred language of the person</param>
		/// <param name="gender">The gender of the person</param>
		/// <param name="namePrefix">The name prefix of the person</param>
		/// <returns>Returns with an object which contains the guessed gender and guessed salutations</returns>
		Task<GuessedGenderAndSalutation> GuessGenderAndSalutation(
			string name,
			string christianName,
			string preferredLanguage,
			string gender,
			string namePrefix = null
		);

		/// <summary>
		/// countryCode selects the country whose salutations are returned.
		/// </summary>
		Task<SalutationsCollection> GetSalutationsForCountry(string countryCode, CancellationToken? cancellationToken = null);

		/// <summary>
		/// module selects which suggestion records are returned.
		/// </summary>
		Task<DataObjectList> GetSuggestionRecords(string module, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Returns the versions of the product with the given GUID.
		/// </summary>
		Task<DataObjectList> GetProductVersions(GUID productGuid, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Prices are paged; page counts from 1, with 100 entries per page by default.
		/// </summary>
		Task<DataObjectList> GetProductPrices(GUID productGuid, int page = 1, int entriesPerPage = 100, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Executes a free/busy search in the passed time range for the passed permission owners for the passed object types while excluding the passed objects from the result.
		/// </summary>
		/// <param name="startTime">The start of the time range to search in</param>
		/// <param name="endTime">The end of the time range to search in</param>
		/// <param name="permissionOwnerGuids">GUIDs of the users and contacts to do the free/busy search for</param>
		/// <param name="objectTypeNamesToSearch">Optional - Names of the object types to search in - If not passed then PcsAppointment and PcsDatedTask will be searched</param>
		/// <param name="excludedObjects">Optional - A list of objects to exclude from the result</param>
		/// <param name="cancellationToken">Optional - A cancellation token</param>
		/// <returns>Returns a dictionary which contains the permission owner's guid as key and a data object list which contains the conflicting items</returns>
		Task<ConflictingItemsDictionary> ExecuteFreeBusySearch(
			DateTime startTime,
			DateTime endTime,
			IEnumerable<GUID> permissionOwnerGuids,
			IEnumerable<ObjectTypeName> objectTypeNamesToSearch,
			IEnumerable<DataObjectTag> excludedObjects,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Returns the conflicting appointments between the given times
		/// </summary>
		/// <param name="startTime">The start time of the interval</param>
		/// <param name="endTime">The end time of the interval</param>
		/// <param name="permissionOwnerIds">The users/contacts which will be checked</param>
		/// <param name="excludedAppointmentGuid">The appointment which shouldn't be checked</param>
		/// <param name="cancellationToken">The <see cref="CancellationToken"/></param>
		/// <returns>The conflicting appointments between the given times</returns>
		Task<DataObjectList> GetConflictingAppointments(
			DateTime startTime,
			DateTime endTime,
			IEnumerable<int> permissionOwnerIds,
			GUID excludedAppointmentGuid,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// All filters are optional and combine with the distribution list. fields null leaves the
		/// returned field set to the server. Page counts from 1.
		/// </summary>
		Task<DataObjectList> GetAddressesForDistributionListAsync(
			GUID distributionListGuid,
			string searchTerm = null,
			IReadOnlyCollection<SmartTag> smartTags = null,
			Query query = null,
			int page = 1,
			int entriesPerPage = 100,
			IReadOnlyCollection<FieldName> fields = null,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// The reverse of GetAddressesForDistributionListAsync: lists the distribution lists that
		/// contain one address, with the same filters and paging.
		/// </summary>
		Task<DataObjectList> GetDistributionListsForAddressAsync(
			GUID addressGuid,
			string searchTerm = null,
			IReadOnlyCollection<SmartTag> smartTags = null,
			Query query = null,
			int page = 1,
			int entriesPerPage = 100,
			IReadOnlyCollection<FieldName> fields = null,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Same filters and paging as the other distribution list queries, but not bound to one
		/// address or list.
		/// </summary>
		Task<DataObjectList> GetAllDistributionListsAsync(
			string searchTerm = null,
			IReadOnlyCollection<SmartTag> smartTags = null,
			Query query = null,
			int page = 1,
			int entriesPerPage = 100,
			IReadOnlyCollection<FieldName> fields = null,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Adds several addresses to one list in a single call.
		/// </summary>
		Task AddAddressToDistributionList(GUID distributionListGuid, IEnumerable<GUID> addressGuids);

		/// <summary>
		/// params form of the overload above, for passing GUIDs inline.
		/// </summary>
		Task AddAddressToDistributionList(GUID distributionListGuid, params GUID[] addressGuids);

		/// <summary>
		/// Removes only one address per call, unlike adding.
		/// </summary>
		Task DeleteAddressFromDistributionList(GUID distributionListGuid, GUID addressGuid);

		/// <summary>
		/// Lists the calendar views; each entry can be opened with GetCalendarViewObject.
		/// </summary>
		Task<IViewObjectList> GetCalendarViewList(CancellationToken? cancellationToken = null);

		/// <summary>
		/// gguid selects one entry from GetCalendarViewList.
		/// </summary>
		Task<IViewObject> GetCalendarViewObject(GUID gguid, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Returns the e-mail as binary data, not as a parsed message.
		/// </summary>
		Task<BinaryResponse> GetEmail(GUID gguid, CancellationToken? cancellationToken = null);

		/// <summary>
		/// countryCode supplies the country used when the number lacks an international prefix.
		/// </summary>
		Task<string> FormatPhoneNumber(string phoneNumber, string countryCode, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Journal entries are paged from page 1, 100 per page by default.
		/// </summary>
		Task<JournalEntries> GetDataObjectJournal(
			ObjectTypeName objectTypeName,
			GUID guid,
			int page = 1,
			int entriesPerPage = 100,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Every filter is optional; null filters are not applied. Deactivated tags and status
		/// fields are left out unless asked for.
		/// </summary>
		Task<SmartTagList> SearchSmartTags(
			SmartTagType? type = null,
			string value = null,
			string source = null,
			string category = null,
			string any = null,
			int? page = null,
			int? entriesPerPage = null,
			bool includeDeactivated = false,
			bool includeStatusFields = false,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// cachedEtag is the etag of a cached icon, so an unchanged icon need not be sent again.
		/// The returned StreamWithETag carries the etag to store with the icon for the next call.
		/// </summary>
		Task<StreamWithETag> GetSmartTagIcon(string iconId, string cachedEtag = null, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Uses the same etag caching as GetSmartTagIcon, but the icon is addressed by a
		/// CraftyIconReference instead of an id string.
		/// </summary>
		Task<StreamWithETag> GetCraftyIcon(CraftyIconReference iconReference, string cachedEtag = null, CancellationToken? cancellationToken = null);

		Task<StreamWithETag> GetObjectTypeIcon(ObjectTypeIconType iconType, ObjectTypeName objectTypeName, string subType, int width, int height, string cachedEtag = null, CancellationToken? cancellationToken = null);

		Task<StreamWithETag> GetFileTypeIcon(string fileType, int width, int height, string cachedEtag = null, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Fetches several icons in one request. Use it instead of repeated GetCraftyIcon calls
		/// when many icons are needed at once.
		/// </summary>
		Task<CraftyIconPackage> GetCraftyIconPackage(IEnumerable<CraftyIconReference> iconReferences, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Passing the etag of a cached copy as cachedEtag lets the result signal that the cached
		/// values are still current. Leave it null to always get the full values.
		/// </summary>
		Task<CraftyAppSettingValues> GetCraftyAppSettings(
			string appId,
			CraftyAppSettingScope scope,
			string cachedEtag = null,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Writes the settings for appId and scope as a whole. Use ExtendCraftyAppSettings to
		/// change only some properties.
		/// </summary>
		Task SetCraftyAppSettings(
			string appId,
			CraftyAppSettingScope scope,
			CraftyAppSettingValues values,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Unlike SetCraftyAppSettings, this merges values into the stored settings for the same
		/// appId and scope. Properties named in propertiesToRemove are dropped; null means nothing
		/// is removed.
		/// </summary>
		Task ExtendCraftyAppSettings(
			string appId,
			CraftyAppSettingScope scope,
			CraftyAppSettingValues values,
			IReadOnlyCollection<string> propertiesToRemove = null,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Checks the document out and writes its content to outputFile. A checked-out document is
		/// later closed by either CheckinDocument or DiscardDocumentEdit, so every checkout needs
		/// one of the two on every path, including failure and cancellation.
		/// </summary>
		Task CheckoutDocument(GUID guid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Pass the etag obtained with the checked-out document so the check-in applies to the
		/// version that was edited. createNewVersion chooses between adding a version and replacing
		/// the current content. Call this after CheckoutDocument, or release the edit with
		/// DiscardDocumentEdit instead.
		/// </summary>
		Task CheckinDocument(
			GUID documentGuid,
			string etag,
			ICrossPlatformFile fileToCheckin,
			string fileExtension,
			bool createNewVersion,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Ends a checkout begun with CheckoutDocument without storing any content. It is the
		/// counterpart to CheckinDocument for edits that are abandoned.
		/// </summary>
		Task DiscardDocumentEdit(GUID documentGuid, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Returns addresses the server regards as possible duplicates of the given, possibly
		/// unsaved, data object.
		/// </summary>
		Task<DataObjectList> GetDuplicatedAddressCandidates(IDataObject dataObject);

		/// <summary>
		/// Creates the link described by linkToCreate.
		/// </summary>
		Task CreateLink(LinkObject linkToCreate, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Removes the link described by linkToDelete.
		/// </summary>
		Task DeleteLink(LinkObject linkToDelete, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Runs a query given as a string. Paging counts from 1, with 100 entries per page by
		/// default.
		/// </summary>
		Task<IDataObjectList> Query(
			string query,
			int page = 1,
			int entriesPerPage = 100,
			bool excludePrivateForeignRecords = false,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Converts a data object to a new object type and create a link between the original object and the converted one. 
		/// There are certain object pairs which have a recommended link type, which will be used for linking. 
		/// (e.g. PcsTicket -> PcsOrder, recommended link type: "ticketToOrder")
		/// </summary>
		/// <param name="sourceObjectTypeName">Source object type name</param>
		/// <param name="sourceGuid">Source object guid</param>
		/// <param name="targetObjectTypeName">Target object type name</param>
		/// <param name="cancellationToken">The <see cref="CancellationToken"/></param>
		/// <returns>The JSON representation of the created object</returns>
		Task<DataObjectTag> ConvertDataObject(
			ObjectTypeName sourceObjectTypeName,
			GUID sourceGuid,
			ObjectTypeName targetObjectTypeName,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Lists the service agreements that apply to a ticket for the given customer and
		/// submitter. Search, fields, team filter and ordering are optional; paging counts from 1.
		/// </summary>
		Task<IDataObjectList> GetServiceAgreementsForTicket(
			GUID customerGuid,
			GUID submitterGuid,
			string searchTerm = null,
			IReadOnlyCollection<FieldName> fields = null,
			TeamFilter teamFilter = null,
			IEnumerable<IQueryOrdering> orderBy = null,
			int page = 1,
			int entriesPerPage = 100,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// serviceAgreementGuid is optional; priority and startDate are the inputs the returned
		/// times are calculated from.
		/// </summary>
		Task<IDataObject> CalculateTicketHotlineTimes(DateTime startDate, string priority, GUID serviceAgreementGuid = null, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Searches companies by name; GetUvzCompanyInfo then takes the number of a result.
		/// </summary>
		Task<DataObjectList> UvzCompanyNameSearch(string companyNameQuery, CancellationToken? cancellationToken = null);

		/// <summary>
		/// ebidNumber identifies the company whose details are returned.
		/// </summary>
		Task<UvzCompanyInfo> GetUvzCompanyInfo(string ebidNumber, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Returns the copy as an IDataObject, not a DataObjectTag. The copy has to be passed to
		/// CommitDuplicatedDataObject before it is stored. copyLinks and copyPermissions decide
		/// which relations and rights the copy takes over from the source.
		/// </summary>
		Task<IDataObject> DuplicateDataObject(
			ObjectTypeName objectTypeName,
			GUID guid,
			bool copyLinks,
			bool copyPermissions,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Stores a copy produced by DuplicateDataObject and returns its tag. Edits made to the
		/// copy between the two calls are part of what gets committed.
		/// </summary>
		Task<DataObjectTag> CommitDuplicatedDataObject(IDataObject dataObject, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Activates all contact persons of an address. Attention: This is irreversible.
		/// </summary>
		/// <param name="cancellationToken">An optional <see cref="CancellationToken"/></param>
		/// <returns>The failed guid list</returns>
		Task<FailedGuidList> ActivateContactPersons(GUID companyGuid, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Deactivates all contact persons of an address. Attention: This is irreversible.
		/// </summary>
		/// <param name="cancellationToken">An optional <see cref="CancellationToken"/></param>
		/// <returns>The failed guid list</returns>
		Task<FailedGuidList> DeactivateContactPersons(GUID companyGuid, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Sets the registration state of a <see cref="DataObject"/> to the given state.
		/// </summary>
		/// <param name="registrationGuid">Registration GUID</param>
		/// <param name="registrationState">Registration state. This can be registered, canceled, reminded, coming or not coming</param>
		/// <param name="cancellationToken">The <see cref="CancellationToken"/></param>
		/// <exception cref="BadRequestException">Returned when a required parameter is missing or the given states value is incorrect.</exception>
		/// <exception cref="NotFoundException">Returned when no <see cref="DataObject"/> can be found with the given <see cref="GUID"/>.</exception>
		Task SetEventRegistrationState(GUID registrationGuid, string registrationState, CancellationToken? cancellationToken = null);

		/// <summary>
		/// Creates a recurrent event using the passed parameters.
		/// </summary>
		/// <param name="objectTypeName">Its type determines the object type of the period; possible choices are "PcsAppointment" (Appointment) or "PcsDatedTask" (Task)</param>
		/// <param name="referenceEvent">A data object to clone the attributes and links of the period from; only the subset of tasks/appointments can be used, which should be encompassed by the period. The data object type of "referenceEvent" should harmonize with the type defined by "objectTypeName"</param>
		/// <param name="tags">Additional tags to be applied to the created period</param>
		/// <param name="links">Additional links to be added to the created period</param>
		/// <param name="cancellationToken"></param>
		/// <returns>Returns the GUID of the created period</returns>
		/// <exception cref="ArgumentException">Thrown in the following scenario: Inconsitencies in the passed data</exception>
		/// <exception cref="BadRequestException">Returned when a required parameter is missing.</exception>
		Task<GUID> CreateRecurrentEvent(
			ObjectTypeName objectTypeName,
			IDataObject referenceEvent,
			IReadOnlyCollection<string> tags,
			IReadOnlyCollection<LinkObject> links,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Updates a recurrent event using the passed parameters.
		/// </summary>
		/// <param name="objectTypeName">Its type determines the object type of the period; possible choices are "PcsAppointment" (Appointment) or "PcsDatedTask" (Task)</param>
		/// <param name="periodGuid">The GUID of the period which is going to be updated</param>
		/// <param name="updateType">Determines the event on which the following params should be applied:
		///		OccurrenceType.All: apply the attribute changes to all occurrences of the given year record
		///		OccurrenceType.All: apply the attribute changues and the "falls due" date changes to all subsequent occurrences of the given occurrence (as well as to occurrence itself)
		///		OccurrenceType.Single: apply the attribute changes solely to the given occurrence </param>
		/// <param name="referenceEvent">If present the attributes and the links of this event will be applied to the selected occurrence(s), updating the period accordingly. 
		/// Only the subset of taks/appointments can be used, which should be encompassed by the period. 
		/// The data object type of "referenceEvent" should harmonize with the type defined by "objectTypeName"
		/// It can also be used to update the date of a given occurrence:
		///		The falls due start/end dates can be updated with the Falls due properties "due"/"end. 
		///		The occurrence edited can be chosen via "occurrenceFallsDueStart" and "occurrenceFallsDueEnd". 
		///		These properties are mandatory if "referenceEvent" is present. </param>
		/// <param name="tagsToAssign">A list of tags to assign to the period or to selected occurrence(s)</param>
		/// <param name="tagsToUnassign">A list of tags to unassign from the period or to selected occurrence(s)</param>
		/// <param name="linksToAssign">A list of links to assign to the period or to selected occurrence(s)</param>
		/// <param name="linksToUnassign">A list of links to unassign from the period or to selected occurrence(s)</param>
		/// <param name="cancellationToken"></param>
		/// <returns>If all occurrence(s) of a period is edited the GUID of the period will be returned. If a single occurrence is edited then the GUID of the edited occurrence will be returned</returns>
		/// <exception cref="ArgumentException">Thrown in the following scenario: Inconsitencies in the passed data</exception>
		/// <exception cref="BadRequestException">Returned when a required parameter is missing.</exception>
		Task<GUID> UpdateRecurrentEvent(
			ObjectTypeName objectTypeName,
			GUID periodGuid,
			IDataObject referenceEvent,
			IReadOnlyCollection<string> tagsToAssign,
			IReadOnlyCollection<string> tagsToUnassign,
			IReadOnlyCollection<LinkObject> linksToAssign,
			IReadOnlyCollection<LinkObject> linksToUnassign,
			RecurrentEventUpdateType updateType,
			CancellationToken? cancellationToken = null
		);

		/// <summary>
		/// Recurrent Event der Serie löschen
		/// </summary>
		/// <param name="objectTypeName">Its type determines the object type of the period; possible choices are "PcsAppointment" (Appointment) or "PcsDatedTask" (Task)</param>
		/// <param name="periodGuid">The GUID of the period which is going to be updated</param>
		/// <param name="cancellationToken"></param>
		/// <exception cref="BadRequestException">Returned when a required parameter is missing.</exception>
		Task DeleteRecurrentEvent(ObjectTypeName objectTypeName, GUID periodGuid, CancellationToken? cancellationToken = null);
	}
}
