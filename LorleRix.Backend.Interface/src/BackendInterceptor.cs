/*
 * Gates every backend call on network availability and then delegates it to an online backend, so
 * callers of IBackend and ICommonBackend get either the online result or an immediate
 * NoConnectionException. Each public method runs the same two steps in a fixed order.
 * CheckOnlineStatus reads the Online property, which queries the network state provider afresh,
 * and only if that passes is the online backend's method of the same name awaited and its result
 * returned. The two dependencies sit in readonly fields set once by the protected constructor and
 * shared by all calls, and the class keeps no other state. Subclasses can override the virtual
 * methods and can use Online and the etag conversion helper, which is the one path that reaches
 * the online backend without a connectivity check.
 */
namespace LorleRix.Backend.Interface
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Threading;
	using System.Threading.Tasks;

	using VelreRa;
	using VelreRa.Http;
	using VelreRa.Rest;
	using VelreRa.Storage;

	using DomainEntity;
	using DomainEntity.Description;
	using DomainEntity.EntityConverter;
	using DomainEntity.Maps;
	using DomainEntity.Property;
	using DomainEntity.Query;
	using DomainEntity.Scripting;
	using DomainEntity.Settings;
	using DomainEntity.Schema;

	using Environment;

	using Http.Exception;

	/// <summary>
	/// Base for backends that hand every call to the online backend, but only after checking that a
	/// network connection is available. When none is, each call fails with NoConnectionException
	/// and no request is made. Methods marked virtual can be replaced by subclasses. Non-virtual
	/// ones always take this online-only path.
	/// </summary>
	public abstract class BackendInterceptor : IBackend, ICommonBackend
	{
		/// <summary>
		/// Every forwarded call goes to this field. It is assigned once in the constructor and
		/// never replaced, so all calls on one instance reach the same online backend.
		/// </summary>
		private readonly IOnlineBackend _onlineBackend;
		/// <summary>
		/// This field is read only through Online, so it is queried once per public call. Neither
		/// field is null-checked in the constructor, and with a null provider the first public call
		/// would throw from the Online check instead of raising NoConnectionException.
		/// </summary>
		private readonly INetworkStateProvider _networkStateProvider;

		/// <summary>
		/// This is read again on every call and never cached, so a change in connectivity takes
		/// effect on the next request. Between this check and the forwarded call the connection can
		/// still drop, and then the failure comes from the online backend rather than from here.
		/// </summary>
		protected bool Online => _networkStateProvider.NetworkConnectionAvailable;

		/// <summary>
		/// The constructor is protected because the class is abstract. It only stores the two
		/// dependencies and makes no network check or request at construction time.
		/// </summary>
		protected BackendInterceptor(IOnlineBackend onlineBackend, INetworkStateProvider networkStateProvider)
		{
			_onlineBackend = onlineBackend;
			_networkStateProvider = networkStateProvider;
		}

		/// <summary>
		/// Unlike most list methods here, entriesPerPage is nullable and defaults to null. That
		/// null is forwarded as null and is not replaced by a page size.
		/// </summary>
		public virtual async Task<IViewObjectList> GetViewList(
			ObjectTypeName objectTypeName, 
			int? entriesPerPage = null)
		{
			// This runs before anything else. When offline it throws, and the online backend's
			// GetViewList is never called.
			this.CheckOnlineStatus();

			// The await inside this async method means any exception from the online backend
			// faults this method's task and reaches the caller unchanged.
			return await _onlineBackend.GetViewList(objectTypeName, entriesPerPage);
		}

		/// <summary>
		/// This method is not virtual and takes no arguments, so subclasses cannot change it and
		/// every call is a plain online request.
		/// </summary>
		public async Task<IViewObjectList> GetMapViewList()
		{
			this.CheckOnlineStatus();
			return await _onlineBackend.GetMapViewList();
		}

		/// <summary>
		/// Map view sessions are opened and closed only online. A session obtained here cannot be
		/// closed through this class while offline.
		/// </summary>
		public async Task<MapViewSession> InitializeMapViewSession(MapViewSessionParameters mapViewSessionParameters)
		{
			// Opening a session needs connectivity like every other call here. Offline, no session
			// object is produced.
			this.CheckOnlineStatus();
			return await _onlineBackend.InitializeMapViewSession(mapViewSessionParameters);
		}

		/// <summary>
		/// The returned MapViewSession is whatever the online backend's close call yields. This
		/// layer does not hand back its own argument.
		/// </summary>
		public async Task<MapViewSession> CloseMapViewSession(MapViewSession mapViewSession)
		{
			this.CheckOnlineStatus();
			return await _onlineBackend.CloseMapViewSession(mapViewSession);
		}

		/// <summary>
		/// The defaults are page 1 with 100 entries. A caller that passes only objectTypeName and
		/// gguid sends null searchTerm and null fields along with those two numbers.
		/// </summary>
		public virtual async Task<DataObjectList> GetViewContent(
			ObjectTypeName objectTypeName, 
			GUID gguid, 
			string searchTerm = null, 
			IEnumerable<string> fields = null, 
			int page = 1, 
			int entriesPerPage = 100)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetViewContent(objectTypeName, gguid, searchTerm, fields, page, entriesPerPage);
		}

		/// <summary>
		/// cachedEtag is passed through untouched. Null means no cached copy is offered.
		/// </summary>
		public virtual async Task<PublicHolidayCollection> GetPublicHolidays(
			DateTime startInterval, 
			DateTime endInterval, 
			string cachedEtag = null, 
			CancellationToken? cancellationToken = null)
		{
			// The interval endpoints are forwarded as given. This layer does not compare
			// startInterval with endInterval.
			this.CheckOnlineStatus();

			return await _onlineBackend.GetPublicHolidays(startInterval, endInterval, cachedEtag, cancellationToken);
		}

		/// <summary>
		/// The cancellation token is nullable. Null is forwarded as null, so whether a default
		/// token applies is decided by the online backend and not here.
		/// </summary>
		public virtual async Task<ZaldetorMimeMessage> GetFormattedNotes(ObjectTypeName objectTypeName, GUID guid, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetFormattedNotes(objectTypeName, guid, cancellationToken);
		}

		/// <summary>
		/// Offline this fails before any request, so a sync routine built on it gets
		/// NoConnectionException and no SyncInfo at all.
		/// </summary>
		public virtual async Task<SyncInfo> GetSyncInfo(ObjectTypeName objectTypeName, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetSyncInfo(objectTypeName, cancellationToken);
		}

		/// <summary>
		/// The three flags default to false and fields defaults to null. All seven arguments are
		/// forwarded positionally, so their order must match the online backend's signature.
		/// </summary>
		public virtual async Task<IDataObject> GetDataObject(
			ObjectTypeName objectTypeName, 
			GUID gguid, 
			bool tagAsRecentlyUsed = false, 
			bool includeMaxJournalId = false, 
			bool includeIsFavorite = false, 
			IEnumerable<FieldName> fields = null, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetDataObject(objectTypeName, gguid, tagAsRecentlyUsed, includeMaxJournalId, includeIsFavorite, fields, cancellationToken);
		}

		/// <summary>
		/// This takes the same flags as GetDataObject but no fields list. The forwarded call is the
		/// online backend's ReloadDataObject, not GetDataObject.
		/// </summary>
		public virtual async Task<IDataObject> ReloadDataObject(
			ObjectTypeName objectTypeName, 
			GUID gguid, 
			bool tagAsRecentlyUsed = false, 
			bool includeMaxJournalId = false, 
			bool includeIsFavorite = false, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.ReloadDataObject(objectTypeName, gguid, tagAsRecentlyUsed, includeMaxJournalId, includeIsFavorite, cancellationToken);
		}

		/// <summary>
		/// This takes a single LinkQueryDescription and returns one IDataObject. The plural
		/// GetLinkedDataObjects overloads further down take a collection and return a list.
		/// </summary>
		public virtual async Task<IDataObject> GetLinkedDataObject(
			ObjectTypeName sourceObjectTypeName, 
			GUID sourceGuid, 
			ObjectTypeName targetObjectTypeName, 
			LinkQueryDescription linkQueryDescription)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetLinkedDataObject(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescription);
		}

		/// <summary>
		/// The defaults are the first page of 100 entries with an empty search term. Null query,
		/// fields and team filter are forwarded as null.
		/// </summary>
		public virtual async Task<DataObjectList> GetDataObjectList(
			ObjectTypeName objectTypeName, 
			Query query = null, 
			string searchTerm = "", 
			int page = 1, 
			int entriesPerPage = 100, 
			IEnumerable<string> fields = null, 
			TeamFilter teamFilter = null, 
			CancellationToken? cancellationToken = null)
		{
			// Offline, the call fails here before the query is looked at, so a malformed query can
			// only be reported by the online side.
			this.CheckOnlineStatus();

			return await _onlineBackend.GetDataObjectList(objectTypeName, query, searchTerm, page, entriesPerPage, fields, teamFilter, cancellationToken);
		}

		/// <summary>
		/// tagAsRecentlyUsed defaults to false and is forwarded as given. The DataObjectTag
		/// returned comes from the online backend's create call.
		/// </summary>
		public virtual async Task<DataObjectTag> CreateDataObject(IDataObject dataObject, bool tagAsRecentlyUsed = false)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.CreateDataObject(dataObject, tagAsRecentlyUsed);
		}

		/// <summary>
		/// Sync records take their own create path, separate from CreateDataObject. Their etags can
		/// be mapped to backend form through ConvertSyncRecordEtagToBackendRecordEtag.
		/// </summary>
		public async Task<DataObjectTag> CreateSyncDataObject(IDataObject syncRecord)
		{
			// This method is not virtual, so a subclass that overrides CreateDataObject still
			// leaves sync-record creation on this online-only path.
			this.CheckOnlineStatus();

			return await _onlineBackend.CreateSyncDataObject(syncRecord);
		}

		/// <summary>
		/// This method is virtual, while its sync counterpart UpdateSyncDataObject is not. An
		/// override here does not affect sync-record updates.
		/// </summary>
		public virtual async Task<DataObjectTag> UpdateDataObject(IDataObject dataObject, bool tagAsRecentlyUsed = false)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.UpdateDataObject(dataObject, tagAsRecentlyUsed);
		}

		/// <summary>
		/// This is the sync-record counterpart of UpdateDataObject, with the same online check.
		/// </summary>
		public async Task<DataObjectTag> UpdateSyncDataObject(IDataObject syncRecord)
		{
			// Offline, this throws before the sync record is passed on, so nothing about the
			// record reaches the online backend.
			this.CheckOnlineStatus();

			return await _onlineBackend.UpdateSyncDataObject(syncRecord);
		}

		/// <summary>
		/// The method returns a plain Task with no result. Completing without an exception is the
		/// only success signal this layer passes on.
		/// </summary>
		public virtual async Task DeleteDataObject(IDataObject dataObject)
		{
			this.CheckOnlineStatus();

			await _onlineBackend.DeleteDataObject(dataObject);
		}

		/// <summary>
		/// The default page size is 50, while the list methods here default to 100.
		/// </summary>
		public virtual async Task<SmartSearchResult> SmartSearch(
			string searchTerm, 
			IEnumerable<ObjectTypeName> objectTypeNames = null, 
			int page = 1, 
			int entriesPerPage = 50, 
			CancellationToken? cancellationToken = null)
		{
			// objectTypeNames defaults to null and is forwarded as null. This layer does not
			// expand it into a list of types.
			this.CheckOnlineStatus();

			return await _onlineBackend.SmartSearch(searchTerm, objectTypeNames, page, entriesPerPage, cancellationToken);
		}

		/// <summary>
		/// The output file goes to the online backend, which does the writing. Offline, this method
		/// returns without touching the file.
		/// </summary>
		public virtual async Task DownloadDocument(GUID gguid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			await _onlineBackend.DownloadDocument(gguid, outputFile, cancellationToken);
		}

		/// <summary>
		/// Unlike DownloadDocument, this returns an ICrossPlatformFile. The value comes from the
		/// online backend's DownloadReport call and is not the outputFile argument echoed back
		/// here.
		/// </summary>
		public virtual async Task<ICrossPlatformFile> DownloadReport(GUID gguid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.DownloadReport(gguid, outputFile, cancellationToken);
		}

		/// <summary>
		/// This file overload is virtual. The stream overload further down is not, so overriding
		/// this one does not intercept stream uploads.
		/// </summary>
		public virtual async Task UpdateFile(
			ObjectTypeName objectTypeName, 
			GUID gguid, 
			string etag, 
			ICrossPlatformFile file, 
			string fileExtension, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			await _onlineBackend.UpdateFile(objectTypeName, gguid, etag, file, fileExtension, cancellationToken);
		}

		/// <summary>
		/// Stream overload of the method above. The stream is handed over unread, so its position
		/// and its disposal stay with the caller and the online backend.
		/// </summary>
		public async Task UpdateFile(
			ObjectTypeName objectTypeName, 
			GUID gguid, 
			string etag, 
			Stream fileStream, 
			string fileExtension, 
			CancellationToken? cancellationToken = null)
		{
			// Offline this throws before the stream is passed on, so the stream keeps whatever
			// position the caller left it at.
			this.CheckOnlineStatus();

			await _onlineBackend.UpdateFile(objectTypeName, gguid, etag, fileStream, fileExtension, cancellationToken);
		}

		/// <summary>
		/// This method is not virtual and takes no cancellation token, so the forwarded duplicate
		/// search cannot be cancelled through this signature.
		/// </summary>
		public async Task<DataObjectList> GetDuplicatedAddressCandidates(IDataObject dataObject)
		{
			this.CheckOnlineStatus();
			
			return await _onlineBackend.GetDuplicatedAddressCandidates(dataObject);
		}

		/// <summary>
		/// limit is nullable and defaults to null. Null is forwarded unchanged and is not turned
		/// into a count.
		/// </summary>
		public virtual async Task<IDataObjectList> GetRecentlyUsedDataObjectList(
			ObjectTypeName objectTypeName, 
			IEnumerable<string> fields = null, 
			Query query = null, 
			int? limit = null, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetRecentlyUsedDataObjectList(objectTypeName, fields, query, limit, cancellationToken);
		}

		/// <summary>
		/// This method is not virtual. Generating an auto number always needs a connection, so
		/// offline this layer produces no number.
		/// </summary>
		public async Task<AutoNumber> GenerateAutoNumber(
			ObjectTypeName sourceObjectTypeName, 
			FieldName fieldName, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GenerateAutoNumber(sourceObjectTypeName, fieldName, cancellationToken);
		}

		/// <summary>
		/// Null objectTypes is forwarded as null. The paging defaults match the other paged calls,
		/// page 1 with 100 entries.
		/// </summary>
		public virtual async Task<DataObjectList> GetDossier(
			ObjectTypeName objectTypeName, 
			GUID gguid, 
			IEnumerable<ObjectTypeName> objectTypes = null,
			string searchTerm = null, 
			int page = 1, 
			int entriesPerPage = 100, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetDossier(objectTypeName, gguid, objectTypes, searchTerm, page, entriesPerPage, cancellationToken);
		}

		/// <summary>
		/// includeCorporateDossier has no default, so every caller must set it. The remaining
		/// parameters match GetDossier without the object type name.
		/// </summary>
		public async Task<DataObjectList> GetCollectionDossier(
			GUID gguid, 
			bool includeCorporateDossier, 
			IEnumerable<ObjectTypeName> objectTypes = null, 
			string searchTerm = null, 
			int page = 1, 
			int entriesPerPage = 100, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetCollectionDossier(gguid, includeCorporateDossier, objectTypes, searchTerm, page, entriesPerPage, cancellationToken);
		}

		/// <summary>
		/// When clusterLevel is omitted it is forwarded as null.
		/// </summary>
		public async Task<GeoSessionDataList> OpenInitializeMapViewSession(string viewId, int? clusterLevel = null, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.OpenInitializeMapViewSession(viewId, clusterLevel, cancellationToken);
		}

		/// <summary>
		/// The bounding-box corners are forwarded in the order top-left latitude, bottom-right
		/// latitude, top-left longitude, bottom-right longitude. That order must match the online
		/// backend's signature, because all four values are doubles and a swap would still compile.
		/// </summary>
		public async Task<GeoSessionDataList> GetContactsInArea(
			string sessionId, 
			double topLeftLatitude, 
			double bottomRightLatitude, 
			double topLeftLongitude, 
			double bottomRightLongitude, 
			int? zoomLevel = null, 
			CancellationToken? cancellationToken = null)
		{
			// Offline, the check throws before any coordinate is used, so invalid bounds are never
			// reported from this layer.
			this.CheckOnlineStatus();

			return await _onlineBackend.GetContactsInArea(
				sessionId, 
				topLeftLatitude, 
				bottomRightLatitude, 
				topLeftLongitude, 
				bottomRightLongitude, 
				zoomLevel, 
				cancellationToken);
		}

		/// <summary>
		/// The session and tile ids are strings forwarded unchanged. Neither is validated here.
		/// </summary>
		public async Task<ContactsInGeoTileList> GetContactsInGeoTile(string sessionId, string geoTileId, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetContactsInGeoTile(sessionId, geoTileId, cancellationToken);
		}

		/// <summary>
		/// Null centre and radius values are forwarded as null. How they are interpreted is left to
		/// the online backend.
		/// </summary>
		public async Task<ContactsInGeoTileList> GetProximityContacts(
			string sessionId, 
			double? searchCenterLatitude = null, 
			double? searchCenterLongitude = null, 
			double? searchRadius = null, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			// The three optional doubles keep their positions: latitude, then longitude, then
			// radius. As with GetContactsInArea, a swap between them would still compile.
			return await _onlineBackend.GetProximityContacts(sessionId, searchCenterLatitude, searchCenterLongitude, searchRadius, cancellationToken);
		}

		/// <summary>
		/// The four string arguments go in the order name, christianName, preferredLanguage,
		/// gender. Because all four are strings, a swapped call site would still compile.
		/// </summary>
		public async Task<Salutation> GetSalutation(string name, string christianName, string preferredLanguage, string gender)
		{
			this.CheckOnlineStatus();
			
			return await _onlineBackend.GetSalutation(name, christianName, preferredLanguage, gender);
		}

		/// <summary>
		/// countryCode is forwarded as given, with no change to its case or format here.
		/// </summary>
		public async Task<AddressTermSettings> GetLocalizedAddressTermSettings(string countryCode)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetLocalizedAddressTermSettings(countryCode);
		}

		/// <summary>
		/// module is a free-form string forwarded unchanged.
		/// </summary>
		public async Task<DataObjectList> GetSuggestionRecords(string module, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetSuggestionRecords(module, cancellationToken);
		}

		/// <summary>
		/// productGuid is forwarded together with the optional token. A null token is passed on as
		/// null.
		/// </summary>
		public async Task<DataObjectList> GetProductVersions(GUID productGuid, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetProductVersions(productGuid, cancellationToken);
		}

		/// <summary>
		/// Overload that works on a date range with explicit exclusions. The overload below takes
		/// the conflicting data object itself instead.
		/// </summary>
		public async Task<ConflictingItemsDictionary> GetConflictingItemsThroughSmartSearch(DateTime startDate, DateTime endDate, List<GUID> rightOwnerGuids, IEnumerable<ObjectTypeName> objectTypes, IEnumerable<Dictionary<string, string>> excludeObjects)
		{
			this.CheckOnlineStatus();

			// rightOwnerGuids and excludeObjects are handed on by reference. This layer does not
			// enumerate them.
			return await _onlineBackend.GetConflictingItemsThroughSmartSearch(startDate, endDate, rightOwnerGuids, objectTypes, excludeObjects);
		}

		/// <summary>
		/// This overload takes the data object itself. It has no date parameters and no exclusion
		/// list.
		/// </summary>
		public async Task<ConflictingItemsDictionary> GetConflictingItemsThroughSmartSearch(IDataObject conflictingDataObject, List<GUID> rightOwnerGuids, IEnumerable<ObjectTypeName> objectTypes)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetConflictingItemsThroughSmartSearch(conflictingDataObject, rightOwnerGuids, objectTypes);
		}

		/// <summary>
		/// oIds is forwarded as an IEnumerable and not enumerated here, so a lazily built sequence
		/// is evaluated, if at all, by the online backend.
		/// </summary>
		public async Task<DataObjectList> GetConflictingAppointments(DateTime startDate, DateTime endDate, IEnumerable<int> oIds, GUID appointmentGuid)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetConflictingAppointments(startDate, endDate, oIds, appointmentGuid);
		}

		/// <summary>
		/// scriptBundleRef and scriptBundleHash have no defaults. Only cachedEtag and the token are
		/// optional.
		/// </summary>
		public virtual async Task<ScriptLibraryList> GetScriptLibraries(
			string scriptBundleRef, 
			string scriptBundleHash, 
			string cachedEtag = null, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetScriptLibraries(scriptBundleRef, scriptBundleHash, cachedEtag, cancellationToken);
		}

		/// <summary>
		/// This method is not virtual, unlike CheckinDocument. A subclass can therefore change
		/// check-in but not check-out.
		/// </summary>
		public async Task CheckoutDocument(GUID guid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			await _onlineBackend.CheckoutDocument(guid, outputFile, cancellationToken);
		}

		/// <summary>
		/// The etag and the new-version flag are forwarded as given. This layer does not decide
		/// versioning.
		/// </summary>
		public virtual async Task CheckinDocument(
			GUID documentGuid, 
			string etag, 
			ICrossPlatformFile fileToCheckin, 
			string fileExtension, 
			bool createNewVersion, 
			CancellationToken? cancellationToken = null)
		{
			// Offline, this throws before either the file or the etag is passed on.
			this.CheckOnlineStatus();

			await _onlineBackend.CheckinDocument(documentGuid, etag, fileToCheckin, fileExtension, createNewVersion, cancellationToken);
		}

		/// <summary>
		/// Like CheckoutDocument, this method is not virtual, so it always takes the online-only
		/// path.
		/// </summary>
		public async Task DiscardDocumentEdit(GUID documentGuid, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			await _onlineBackend.DiscardDocumentEdit(documentGuid, cancellationToken);
		}

		/// <summary>
		/// Only the optional token is forwarded.
		/// </summary>
		public virtual async Task<TagList> GetTags(
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetTags(cancellationToken);
		}

		/// <summary>
		/// The token here has no default, so every caller must pass one or pass null explicitly.
		/// </summary>
		public virtual async Task<DataObjectList> GetListForLocation(string sessionId, string tileId, string clusterCategory, string orderBy, CancellationToken? cancellationToken)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetListForLocation(sessionId, tileId, clusterCategory, orderBy, cancellationToken);
		}

		/// <summary>
		/// A login check also needs a connection. Offline it fails with NoConnectionException
		/// before any credentials are sent.
		/// </summary>
		public virtual async Task Checklogin(LoginData loginData, string deviceId, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			await _onlineBackend.Checklogin(loginData, deviceId, cancellationToken);
		}

		/// <summary>
		/// intervalStartTime and intervalEndTime are forwarded without being compared. orderByField
		/// has no default.
		/// </summary>
		public virtual async Task<DataObjectList> GetDataObjectsByInterval(
			ObjectTypeName objectTypeName, 
			DateTime intervalStartTime, 
			DateTime intervalEndTime, 
			string orderByField, 
			int page = 1, 
			int entriesPerPage = 100, 
			IEnumerable<string> fields = null, 
			TeamFilter teamFilter = null, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetDataObjectsByInterval(objectTypeName, intervalStartTime, intervalEndTime, orderByField, page, entriesPerPage, fields, teamFilter, cancellationToken);
		}

		/// <summary>
		/// This is the single-source overload. With every default it asks for page 1 of 100 entries
		/// with no link descriptions, query, search term or field list, and with
		/// needsLinkAttributes false.
		/// </summary>
		public virtual async Task<IDataObjectList> GetLinkedDataObjects(
			ObjectTypeName sourceObjectTypeName, 
			GUID sourceGuid, 
			ObjectTypeName targetObjectTypeName, 
			IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null, 
			Query query = null, 
			string searchTerm = null, 
			int page = 1, 
			int entriesPerPage = 100, 
			IReadOnlyCollection<string> fields = null, 
			bool needsLinkAttributes = false, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			// The eleven arguments are forwarded positionally. The online backend's overload is
			// chosen by the type of the second argument, here a single GUID.
			return await _onlineBackend.GetLinkedDataObjects(
				sourceObjectTypeName, 
				sourceGuid, 
				targetObjectTypeName, 
				linkQueryDescriptions, 
				query, 
				searchTerm, 
				page, 
				entriesPerPage, 
				fields, 
				needsLinkAttributes, 
				cancellationToken);
		}

		/// <summary>
		/// Overload taking several source GUIDs. Apart from that it matches the single-GUID version
		/// above, and every other argument goes through as given.
		/// </summary>
		public virtual async Task<IDataObjectList> GetLinkedDataObjects(
			ObjectTypeName sourceObjectTypeName, 
			IReadOnlyCollection<GUID> sourceGuids, 
			ObjectTypeName targetObjectTypeName, 
			IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null, 
			Query query = null, 
			string searchTerm = null, 
			int page = 1, 
			int entriesPerPage = 100, 
			IReadOnlyCollection<string> fields = null, 
			bool needsLinkAttributes = false, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			// Here the second argument is an IReadOnlyCollection<GUID>, which selects the
			// multi-source overload on the online backend.
			return await _onlineBackend.GetLinkedDataObjects(
				sourceObjectTypeName, 
				sourceGuids, 
				targetObjectTypeName, 
				linkQueryDescriptions, 
				query, 
				searchTerm, 
				page, 
				entriesPerPage, 
				fields, 
				needsLinkAttributes, 
				cancellationToken);
		}

		/// <summary>
		/// cachedEtag defaults to null and is forwarded as given.
		/// </summary>
		public virtual async Task<CurrentUserObject> GetUserSelf(string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetUserSelf(cachedEtag, cancellationToken);
		}

		/// <summary>
		/// ifNoneMatchETag comes last, after the cancellation token, to match the online backend's
		/// parameter order.
		/// </summary>
		public virtual async Task<StreamWithETag> GetUserImage(GUID guid, int? imageSize = null, CancellationToken? cancellationToken = null, string ifNoneMatchETag = null)
		{
			// An omitted imageSize is forwarded as null.
			this.CheckOnlineStatus();

			return await _onlineBackend.GetUserImage(guid, imageSize, cancellationToken, ifNoneMatchETag);
		}

		/// <summary>
		/// maxWidth and maxHeight default to null and are forwarded independently, so a caller can
		/// bound just one dimension. How a single null is read is up to the online backend.
		/// </summary>
		public virtual async Task DownloadDataObjectImage(
			ObjectTypeName objectTypeName, 
			GUID guid, 
			ICrossPlatformFile outputFile, 
			int? maxWidth = null, 
			int? maxHeight = null, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			await _onlineBackend.DownloadDataObjectImage(objectTypeName, guid, outputFile, maxWidth, maxHeight, cancellationToken);
		}

		/// <summary>
		/// This creates one link from the source object to linkTarget. SaveLinks below takes
		/// collections of links to create and to delete in a single call.
		/// </summary>
		public virtual async Task CreateLink(
			ObjectTypeName sourceObjectTypeName, 
			GUID sourceGuid, 
			LinkTarget linkTarget, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			await _onlineBackend.CreateLink(sourceObjectTypeName, sourceGuid, linkTarget, null);
		}

		/// <summary>
		/// This is the counterpart of CreateLink and takes the same source and target arguments.
		/// </summary>
		public virtual async Task DeleteLink(
			ObjectTypeName sourceObjectTypeName, 
			GUID sourceGuid, 
			LinkTarget linkTarget, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			await _onlineBackend.DeleteLink(sourceObjectTypeName, sourceGuid, linkTarget, null);
		}

		/// <summary>
		/// Both collections are forwarded in one call. Neither is inspected here, so empty or null
		/// collections reach the online backend as they are.
		/// </summary>
		public virtual async Task SaveLinks(
			IReadOnlyCollection<LinkObject> linksToCreate, 
			IReadOnlyCollection<LinkObject> linksToDelete, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			await _onlineBackend.SaveLinks(linksToCreate, linksToDelete, cancellationToken);
		}

		/// <summary>
		/// Even a version query needs a connection. Offline, this class gives no server version
		/// information.
		/// </summary>
		public virtual async Task<ServerVersionInformation> GetServerVersionInformation(CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetServerVersionInformation(cancellationToken);
		}

		/// <summary>
		/// This method is not virtual and takes no cancellation token.
		/// </summary>
		public async Task<ReportTemplateList> GetReportTemplates(ObjectTypeName objectTypeName)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetReportTemplates(objectTypeName);
		}

		public virtual async Task<ServerSupportedLanguageList> GetServerSupportedLanguages(CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetServerSupportedLanguages(cancellationToken);
		}

		/// <summary>
		/// The data object and template ids are strings here, not GUIDs, and are forwarded
		/// unchanged along with the output file.
		/// </summary>
		public async Task GenerateReport(
			string dataObjectGuid, 
			string templateGuid, 
			ICrossPlatformFile outputFile, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			await _onlineBackend.GenerateReport(dataObjectGuid, templateGuid, outputFile, cancellationToken);
		}

		public virtual async Task<AddressFieldRelationList> GetAddressFieldRelations(string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetAddressFieldRelations(cachedEtag, cancellationToken);
		}

		public virtual async Task<GeneralSettingsObject> GetGeneralSettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetGeneralSettings(cachedEtag, cancellationToken);
		}

		/// <summary>
		/// includePlusInfo defaults to false and comes before cachedEtag in the forwarded call.
		/// </summary>
		public virtual async Task<DossierSettingsObject> GetDossierSettings(bool includePlusInfo = false, string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetDossierSettings(includePlusInfo, cachedEtag, cancellationToken);
		}

		public virtual async Task<SmartSearchSettingsObject> GetSmartSearchSettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetSmartSearchSettings(cachedEtag, cancellationToken);
		}

		/// <summary>
		/// propertyGroups has no default and is forwarded without being enumerated.
		/// </summary>
		public virtual async Task<ServerProperties> LoadServerProperties(IEnumerable<string> propertyGroups, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.LoadServerProperties(propertyGroups, cancellationToken);
		}

		/// <summary>
		/// The parent type and GUID together with the dependent type are forwarded in the order
		/// declared. All three object identifiers are required.
		/// </summary>
		public virtual async Task<IDataObjectList> GetDependentDataObjects(
			ObjectTypeName parentObjectTypeName, 
			GUID parentGuid, 
			ObjectTypeName dependentDataObjectTypeName, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetDependentDataObjects(
				parentObjectTypeName, 
				parentGuid, 
				dependentDataObjectTypeName, 
				cancellationToken);
		}

		/// <summary>
		/// The parent etag goes through unchanged together with the dependent list.
		/// </summary>
		public virtual async Task SaveDependentDataObjects(
			ObjectTypeName parentObjectTypeName, 
			GUID parentGuid, 
			string parentETag, 
			ObjectTypeName dependentDataObjectTypeName, 
			IDataObjectList dependentObjects, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			await _onlineBackend.SaveDependentDataObjects(parentObjectTypeName, parentGuid, parentETag, dependentDataObjectTypeName, dependentObjects, cancellationToken);
		}

		/// <summary>
		/// The stream is forwarded unread, and the caller keeps ownership of it.
		/// </summary>
		public async Task<GUID> UploadFile(Stream streamToUpload, string fileExtension, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.UploadFile(streamToUpload, fileExtension, cancellationToken);
		}

		/// <summary>
		/// The address record's etag is passed through unchanged. Any concurrency check against it
		/// happens beyond this layer.
		/// </summary>
		public virtual async Task UploadAddressImage(
			GUID guid, 
			Stream streamToUpload, 
			string mimeType, 
			string eTagOfAddressRecord, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			await _onlineBackend.UploadAddressImage(guid, streamToUpload, mimeType, eTagOfAddressRecord, cancellationToken);
		}

		/// <summary>
		/// The notes object is forwarded as given. GetFormattedNotes above is the matching read
		/// call.
		/// </summary>
		public virtual async Task SaveFormattedNotes(
			ObjectTypeName objectTypeName, 
			GUID guid, 
			ZaldetorMimeMessage zaldetorMimeMessage, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			await _onlineBackend.SaveFormattedNotes(objectTypeName, guid, zaldetorMimeMessage, cancellationToken);
		}

		public virtual async Task<PrimaryLinkParentList> GetPrimaryLinkParents(
			ObjectTypeName objectTypeName, 
			GUID guid, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetPrimaryLinkParents(objectTypeName, guid, cancellationToken);
		}

		/// <summary>
		/// searchTerm and orderBy default to empty strings, not null, and are forwarded that way.
		/// </summary>
		public virtual async Task<IDataObjectList> GetProductCatalog(
			string searchTerm = "", 
			int page = 1, 
			int entriesPerPage = 100, 
			string orderBy = "", 
			TeamFilter teamFilter = null, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetProductCatalog(searchTerm, page, entriesPerPage, orderBy, teamFilter, cancellationToken);
		}

		/// <summary>
		/// The parameter spelled serachTerm is forwarded in second position, the same slot
		/// searchTerm takes in the sibling distribution-list methods.
		/// </summary>
		public async Task<DataObjectList> GetAddressesForDistributionListAsync(
			GUID guid, 
			string serachTerm = null, 
			Query query = null, 
			int page = 1, 
			int entriesPerPage = 100, 
			IEnumerable<string> fields = null, 
			TeamFilter teamFilter = null,
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetAddressesForDistributionListAsync(guid, serachTerm, query, page, entriesPerPage, fields, teamFilter, cancellationToken);
		}

		/// <summary>
		/// This takes an address GUID where the method above takes a distribution-list GUID. The
		/// other parameters and defaults are the same.
		/// </summary>
		public async Task<DataObjectList> GetDistributionListsForAddressAsync(
			GUID addressGuid, 
			string searchTerm = null, 
			Query query = null, 
			int page = 1, 
			int entriesPerPage = 100, 
			IEnumerable<string> fields = null,
			TeamFilter teamFilter = null,
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetDistributionListsForAddressAsync(addressGuid, searchTerm, query, page, entriesPerPage, fields, teamFilter, cancellationToken);
		}

		/// <summary>
		/// This takes no GUID at all. Otherwise it has the same paging and filter parameters with
		/// the same defaults.
		/// </summary>
		public async Task<DataObjectList> GetAllDistributionListsAsync(
			string searchTerm = null,
			Query query = null,
			int page = 1,
			int entriesPerPage = 100,
			IEnumerable<string> fields = null,
			TeamFilter teamFilter = null,
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetAllDistributionListsAsync(searchTerm, query, page, entriesPerPage, fields, teamFilter, cancellationToken);
		}

		/// <summary>
		/// Same online check as the params overload. The sequence is passed on as it is, without
		/// being enumerated here.
		/// </summary>
		public async Task AddAddressToDistributionList(GUID distributionListGuid, IEnumerable<GUID> addressGuids)
		{
			this.CheckOnlineStatus();

			await _onlineBackend.AddAddressToDistributionList(distributionListGuid, addressGuids);
		}

		/// <summary>
		/// The params overload lets callers pass single GUIDs inline. A call with no GUIDs still
		/// goes through the online check and forwards an empty array.
		/// </summary>
		public async Task AddAddressToDistributionList(GUID distributionListGuid, params GUID[] addressGuids)
		{
			this.CheckOnlineStatus();

			await _onlineBackend.AddAddressToDistributionList(distributionListGuid, addressGuids);
		}

		/// <summary>
		/// This takes exactly one address GUID, unlike the add overloads, which accept several.
		/// </summary>
		public async Task DeleteAddressFromDistributionList(GUID distributionListGuid, GUID addressGuid)
		{
			this.CheckOnlineStatus();

			await _onlineBackend.DeleteAddressFromDistributionList(distributionListGuid, addressGuid);
		}

		public async Task<IDataObjectList> GetSurveyTemplates(ObjectTypeName objectTypeName, GUID guid, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetSurveyTemplates(objectTypeName, guid, cancellationToken);
		}

		/// <summary>
		/// Both ids are GUIDs, forwarded in the order data object first, then survey template.
		/// </summary>
		public async Task CreateSurvey(GUID dataObjectGuid, GUID surveyTemplateGuid, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			await _onlineBackend.CreateSurvey(dataObjectGuid, surveyTemplateGuid, cancellationToken);
		}

		/// <summary>
		/// Schema and description lookups are virtual, so a subclass can replace them. The base
		/// versions always require a connection.
		/// </summary>
		public virtual async Task<Schema> GetSchema(ObjectTypeName objectTypeName, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetSchema(objectTypeName, cancellationToken);
		}

		public virtual async Task<DataObjectDescription> GetDescription(ObjectTypeName objectType, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetDescription(objectType, cancellationToken);
		}

		/// <summary>
		/// whitelistedApps has no default and is forwarded without being enumerated.
		/// </summary>
		public virtual async Task<AppsJson> GetApps(IEnumerable<string> whitelistedApps, string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetApps(whitelistedApps, cachedEtag, cancellationToken);
		}

		/// <summary>
		/// Width and height are forwarded as given with no range check. This method has no
		/// cancellation token.
		/// </summary>
		public virtual async Task<Stream> GetAppIcon(string appId, int width, int height)
		{
			this.CheckOnlineStatus();
			return await _onlineBackend.GetAppIcon(appId, width, height);
		}

		/// <summary>
		/// This method is not virtual. It is the object-type counterpart of GetAppIcon and adds an
		/// icon type and an optional token.
		/// </summary>
		public async Task<Stream> GetObjectTypeIcon(
			ObjectTypeName objectTypeName, 
			ObjectTypeIconType iconType, 
			int width, 
			int height, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetObjectTypeIcon(objectTypeName, iconType, width, height, cancellationToken);
		}

		/// <summary>
		/// This takes only a name and no cancellation token.
		/// </summary>
		public async Task<Stream> GetLoginImage(string name)
		{
			this.CheckOnlineStatus();
			return await _onlineBackend.GetLoginImage(name);
		}

		/// <summary>
		/// emlContent is forwarded unread. As with the other stream arguments, this class never
		/// disposes of it.
		/// </summary>
		public async Task<GUID> ArchiveMail(
			Stream emlContent, 
			ForeignEditPermission foreignEditPermission, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();
			return await _onlineBackend.ArchiveMail(emlContent, foreignEditPermission, cancellationToken);
		}

		/// <summary>
		/// The List returned is the one from the online backend. Even listing databases needs a
		/// connection.
		/// </summary>
		public async Task<List<DatabaseDescription>> GetServerDatabases(CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();
			return await _onlineBackend.GetServerDatabases(cancellationToken);
		}

		public async Task SendInvitationManagementRequest(InvitationManagementRequest request, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();
			await _onlineBackend.SendInvitationManagementRequest(request, cancellationToken);
		}

		/// <summary>
		/// GetGroups, GetUsers and GetResources each come in two overloads, one with only
		/// cachedEtag and one that also takes a list of object types. Each forwards to the online
		/// overload of the same shape.
		/// </summary>
		public virtual async Task<PermissionOwnerList<GroupObject>> GetGroups(
			List<ObjectTypeName> foreignEditPermissionsForObjectType, 
			string cachedEtag = null, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetGroups(foreignEditPermissionsForObjectType, cachedEtag, cancellationToken);
		}

		public virtual async Task<PermissionOwnerList<UserObject>> GetUsers(string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetUsers(cachedEtag, cancellationToken);
		}

		public virtual async Task<PermissionOwnerList<UserObject>> GetUsers(
			List<ObjectTypeName> foreignEditPermissionsForObjectType, 
			string cachedEtag = null, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetUsers(foreignEditPermissionsForObjectType, cachedEtag, cancellationToken);
		}

		public virtual async Task<PermissionOwnerList<GroupObject>> GetGroups(string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetGroups(cachedEtag, cancellationToken);
		}

		public virtual async Task<PermissionOwnerList<ResourceObject>> GetResources(string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetResources(cachedEtag, cancellationToken);
		}

		public virtual async Task<PermissionOwnerList<ResourceObject>> GetResources(
			List<ObjectTypeName> foreignEditPermissionsForObjectType, 
			string cachedEtag = null, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetResources(foreignEditPermissionsForObjectType, cachedEtag, cancellationToken);
		}

		/// <summary>
		/// Attachment information and attachment download are separate calls, each with its own
		/// online check, so connectivity can change between them.
		/// </summary>
		public virtual async Task<DataObjectFileInfoList> GetEmailAttachmentInformation(GUID guid, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetEmailAttachmentInformation(guid, cancellationToken);
		}

		public virtual async Task DownloadEmailAttachment(GUID guid, string id, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			await _onlineBackend.DownloadEmailAttachment(guid, id, outputFile, cancellationToken);
		}

		/// <summary>
		/// newValue is a decimal forwarded without rounding. The returned list comes from the
		/// online backend; the opportunityPositions argument is not updated and returned here.
		/// </summary>
		public virtual async Task<DataObjectList> RecalculateOpportunityPositions(
			IDataObjectList opportunityPositions, 
			decimal newValue, 
			FieldName changedField, 
			GUID addressGuid,
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.RecalculateOpportunityPositions(opportunityPositions, newValue, changedField, addressGuid, cancellationToken);
		}

		/// <summary>
		/// This method is not virtual and takes no arguments at all.
		/// </summary>
		public async Task<LoginInformationObject> GetLastLoginInformation()
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetLastLoginInformation();
		}

		public virtual async Task<SubscriptionCheckResult> CheckSubscription(SubscriptionType subscriptionType, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.CheckSubscription(subscriptionType, cancellationToken);
		}

		/// <summary>
		/// objectTypeNames is forwarded without being enumerated. cachedEtag is optional.
		/// </summary>
		public virtual async Task<Metadata> GetMetadata(IEnumerable<ObjectTypeName> objectTypeNames, string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetMetadata(objectTypeNames, cachedEtag, cancellationToken);
		}

		/// <summary>
		/// queryFilter and teamFilter default to null and are forwarded as null.
		/// </summary>
		public async Task<GroupedValueList> GetGroupedDataObjects(
			ObjectTypeName objectTypeName, 
			FieldName groupByField, 
			GroupedValueAggregation aggregation, 
			IQueryFilter queryFilter = null, 
			TeamFilter teamFilter = null, 
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetGroupedDataObjects(objectTypeName, groupByField, aggregation, queryFilter, teamFilter, cancellationToken);
		}

		/// <summary>
		/// This extends GetGroupedDataObjects with the linked type, GUID and link attributes. They
		/// come before the optional filters in the forwarded call.
		/// </summary>
		public async Task<GroupedValueList> GetGroupedLinkedDataObjects(
			ObjectTypeName objectTypeName, 
			FieldName groupByField, 
			GroupedValueAggregation aggregation,
			ObjectTypeName linkedToType,
			GUID linkedToGguid,
			IEnumerable<string> linkAttributes,
			IQueryFilter queryFilter = null, 
			TeamFilter teamFilter = null,
			CancellationToken? cancellationToken = null)
		{
			this.CheckOnlineStatus();

			return await _onlineBackend.GetGroupedLinkedDataObjects(objectTypeName, groupByField, aggregation, linkedToType, linkedToGguid, linkAttributes, queryFilter, teamFilter, cancellationToken);
		}

		/// <summary>
		/// This is the only member that does not check connectivity. It only converts an etag
		/// string and forwards no request, so it also works while offline.
		/// </summary>
		protected string ConvertSyncRecordEtagToBackendRecordEtag(string syncRecordEtag)
		{
			// This is synchronous and uses only the online backend field, so it runs whatever
			// Online reports.
			return _onlineBackend.ConvertSyncRecordEtagToBackendRecordEtag(syncRecordEtag);
		}

		/// <summary>
		/// Every forwarding method calls this first, before it touches its arguments or the online
		/// backend. Because callers are async methods, the exception does not reach the caller when
		/// the method is invoked. It surfaces as a faulted task when that task is awaited.
		/// </summary>
		private void CheckOnlineStatus()
		{
			// Online is read once per call here. A false result ends the method before any
			// forwarding.
			if (!Online)
			{
				// Every method throws this same exception type when offline, so the type alone
				// does not tell which call was refused.
				throw new NoConnectionException(null);
			}
		}
	}
}
