/*
 * Implements IBackend mostly by forwarding each call to an injected online backend, awaiting its
 * task and handing back its result unchanged. The class is abstract and partial, and many members
 * are virtual, so a subclass can intercept chosen operations while the non-virtual ones always
 * reach the online backend. InitializeMapViewSession and CloseMapViewSession call
 * CheckOnlineStatus before forwarding, and GetCalendarViewObject and GetMapViewList always fail
 * with the online-only error. Network state is read through the Online property each time it is
 * accessed, so nothing about connectivity is cached in this class.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Data;
using VelreRa.Storage;
using DorvaLin.Core.Base.Backend;
using System;
using DorvaLin.Core.Base.Exceptions;
using LorleRix.Backend;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Maps;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
	public abstract partial class BackendInterceptor : IBackend
	{
		/// <summary>
		/// Evaluated on every read rather than stored, so two reads during one operation can give
		/// different answers if connectivity changes in between.
		/// </summary>
		protected bool Online => _networkStateProvider.NetworkConnectionAvailable;

		/// <summary>
		/// Protected so that overriding subclasses can still reach the online backend directly, for
		/// example to fall back to it after their own handling.
		/// </summary>
		protected readonly IOnlineBackend _onlineBackend;
		/// <summary>
		/// Private, so subclasses see network state only through the Online property.
		/// </summary>
		private readonly INetworkStateProvider _networkStateProvider;

		/// <summary>
		/// Stores both dependencies without checking them; a null online backend shows up as a
		/// NullReferenceException in the first forwarding method that runs, and a null provider
		/// only when Online is read.
		/// </summary>
		protected BackendInterceptor(IOnlineBackend onlineBackend, INetworkStateProvider networkStateProvider)
		{
			_onlineBackend = onlineBackend;
			_networkStateProvider = networkStateProvider;
		}

		/// <summary>
		/// The nullable token is passed on as is, so a null from the caller reaches the online
		/// backend as null rather than as CancellationToken.None.
		/// </summary>
		public virtual async Task CheckLogin(CancellationToken? cancellationToken = default(CancellationToken?))
		{
			await _onlineBackend.CheckLogin(cancellationToken);
		}

		/// <summary>
		/// Takes no cancellation token, and a null entriesPerPage is handed to the online backend
		/// unchanged.
		/// </summary>
		public virtual async Task<IViewObjectList> GetViewList(ObjectTypeName objectTypeName,
		                                                       int? entriesPerPage = default(int?))
		{
			return await _onlineBackend.GetViewList(objectTypeName, entriesPerPage);
		}

		public virtual async Task<IViewObject> GetViewObject(ObjectTypeName objectTypeName, GUID gguid,
		                                                     CancellationToken? cancellationToken = default(CancellationToken?))
		{
			return await _onlineBackend.GetViewObject(objectTypeName, gguid, cancellationToken);
		}

		/// <summary>
		/// Not virtual, so calendar lists always come from the online backend whatever a subclass
		/// overrides.
		/// </summary>
		public async Task<IViewObjectList> GetCalendarViewList(CancellationToken? cancellationToken = default(CancellationToken?))
		{
			return await _onlineBackend.GetCalendarViewList(cancellationToken);
		}

		/// <summary>
		/// Always fails, like GetMapViewList: because the method is async, the exception is stored
		/// in the returned Task and surfaces only when awaited; gguid and the token are ignored.
		/// </summary>
		public async Task<IViewObject> GetCalendarViewObject(GUID gguid, CancellationToken? cancellationToken = default(CancellationToken?))
		{
			throw new ApplicationException(ErDorvaLinCore.ex_storageBackend_supportsOnlineOnly);
		}

		public async Task<IViewObjectList> GetMapViewList()
		{
			// This always fails. The exception travels
			// inside the returned Task, so callers have to await it to observe the online-only
			// error. The method is not virtual, so a subclass cannot route it elsewhere through an
			// override.
			throw new ApplicationException(ErDorvaLinCore.ex_storageBackend_supportsOnlineOnly);
		}

		/// <summary>
		/// The status check comes before the forwarding call, so when it throws, the online backend
		/// is never called; because the method is async, that exception is carried in the returned
		/// Task rather than thrown at the call site.
		/// </summary>
		public async Task<MapViewSession> InitializeMapViewSession(MapViewSessionParameters mapViewSessionParameters)
		{
			CheckOnlineStatus();
			return await _onlineBackend.InitializeMapViewSession(mapViewSessionParameters);
		}

		/// <summary>
		/// Same guard as InitializeMapViewSession; the session passed in is forwarded and whatever
		/// session object the online backend returns is handed back, which need not be the same
		/// instance.
		/// </summary>
		public async Task<MapViewSession> CloseMapViewSession(MapViewSession mapViewSession)
		{
			CheckOnlineStatus();
			return await _onlineBackend.CloseMapViewSession(mapViewSession);
		}

		/// <summary>
		/// Arguments are passed positionally, so their order must keep matching the online
		/// backend's signature. The defaults declared here (page 1, 100 entries) apply only to
		/// callers whose reference is typed as this class; callers going through IBackend get the
		/// interface's defaults, since C# binds optional values at the call site.
		/// </summary>
		public virtual async Task<DataObjectList> GetViewContent(ObjectTypeName objectTypeName, GUID gguid,
		                                                         string searchTerm = null,
		                                                         IReadOnlyCollection<SmartTag> smartTags = null,
		                                                         IReadOnlyCollection<FieldName> fields = null,
		                                                         IEnumerable<IQueryOrdering> orderBy = null, int page = 1,
		                                                         int entriesPerPage = 100,
		                                                         bool includeDeactivatedContacts = false,
		                                                         CancellationToken? cancellationToken = default(CancellationToken?))
		{
			return await _onlineBackend.GetViewContent(objectTypeName, gguid, searchTerm, smartTags, fields, orderBy, page,
			                                           entriesPerPage, includeDeactivatedContacts, cancellationToken);
		}

		/// <summary>
		/// Both interval bounds and the cached etag go through untouched; no validation that
		/// startInterval precedes endInterval happens here.
		/// </summary>
		public virtual async Task<PublicHolidayCollection> GetPublicHolidays(System.DateTime startInterval,
		                                                                     System.DateTime endInterval,
		                                                                     string cachedEtag = null,
		                                                                     CancellationToken? cancellationToken = default(CancellationToken?))
		{
			return await _onlineBackend.GetPublicHolidays(startInterval, endInterval, cachedEtag, cancellationToken);
		}

		/// <summary>
		/// Forwards the cached etag unchanged, null included, together with the type name and
		/// token.
		/// </summary>
		public virtual async Task<SyncInfo> GetSyncInfo(ObjectTypeName objectTypeName, string cachedEtag = null,
		                                                CancellationToken? cancellationToken = default(CancellationToken?))
		{
			return await _onlineBackend.GetSyncInfo(objectTypeName, cachedEtag, cancellationToken);
		}

		/// <summary>
		/// Forwarded positionally with three adjacent bool flags, so reordering parameters on
		/// either side would compile yet silently swap tagAsRecentlyUsed, includeMaxJournalId and
		/// includeIsFavorite.
		/// </summary>
		public virtual async Task<IDataObject> GetDataObject(ObjectTypeName objectTypeName, GUID gguid,
		                                                     bool tagAsRecentlyUsed = false, bool includeMaxJournalId = false,
		                                                     bool includeIsFavorite = false,
		                                                     IReadOnlyCollection<FieldName> fields = null, string cachedEtag = null,
		                                                     CancellationToken? cancellationToken = default(CancellationToken?))
		{
			return await _onlineBackend.GetDataObject(objectTypeName, gguid, tagAsRecentlyUsed, includeMaxJournalId,
			                                          includeIsFavorite, fields, cachedEtag, cancellationToken);
		}

		/// <summary>
		/// Unlike GetDataObject, this takes neither a field list nor a cached etag, so the online
		/// call receives only identity, the three flags and the token.
		/// </summary>
		public virtual async Task<IDataObject> ReloadDataObject(ObjectTypeName objectTypeName, GUID gguid,
		                                                        bool tagAsRecentlyUsed = false,
		                                                        bool includeMaxJournalId = false,
		                                                        bool includeIsFavorite = false,
		                                                        CancellationToken? cancellationToken =
			                                                        default(CancellationToken?))
		{
			return await _onlineBackend.ReloadDataObject(objectTypeName, gguid, tagAsRecentlyUsed, includeMaxJournalId,
			                                             includeIsFavorite, cancellationToken);
		}

		/// <summary>
		/// The source and target type names share a type, so swapping them would still compile;
		/// they are passed in the order sourceObjectTypeName, sourceGuid, targetObjectTypeName.
		/// </summary>
		public virtual async Task<IDataObject> GetLinkedDataObject(ObjectTypeName sourceObjectTypeName, GUID sourceGuid,
		                                                           ObjectTypeName targetObjectTypeName,
		                                                           LinkQueryDescription linkQueryDescription,
		                                                           bool considerUncommittedRecords = false,
		                                                           IReadOnlyCollection<FieldName> fields = null,
		                                                           CancellationToken? cancellationToken =
			                                                           default(CancellationToken?))
		{
			return await _onlineBackend.GetLinkedDataObject(sourceObjectTypeName, sourceGuid, targetObjectTypeName,
			                                                linkQueryDescription, considerUncommittedRecords, fields,
			                                                cancellationToken);
		}

		/// <summary>
		/// Uses named arguments after query, so the call stays correct even if the online signature
		/// reorders those parameters. The searchTerm default here is an empty string, not null as
		/// in GetViewContent and GetDossier.
		/// </summary>
		public virtual async Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, Query query = null,
		                                                            string searchTerm = "", IReadOnlyCollection<SmartTag> smartTags = null,
		                                                            int page = 1, int entriesPerPage = 100,
		                                                            IReadOnlyCollection<FieldName> fields = null,
		                                                            bool excludePrivateForeignRecords = false,
		                                                            bool includeUncommittedRecords = false,
		                                                            CancellationToken? cancellationToken =
			                                                            default(CancellationToken?))
		{
			return await _onlineBackend.GetDataObjectList(objectTypeName, query, searchTerm: searchTerm, smartTags: smartTags,
			                                              page: page, entriesPerPage: entriesPerPage, fields: fields,
			                                              excludePrivateForeignRecords: excludePrivateForeignRecords,
			                                              includeUncommittedRecords: includeUncommittedRecords,
			                                              cancellationToken: cancellationToken);
		}

		/// <summary>
		/// Virtual, whereas CreateSyncDataObject below is not, so a subclass can intercept ordinary
		/// creation but sync creation always goes online.
		/// </summary>
		public virtual async Task<DataObjectTag> CreateDataObject(IDataObject dataObject, bool tagAsRecentlyUsed = false)
		{
			return await _onlineBackend.CreateDataObject(dataObject, tagAsRecentlyUsed);
		}

		/// <summary>
		/// Not virtual: sync objects are always created through the online backend.
		/// </summary>
		public async Task<DataObjectTag> CreateSyncDataObject(IDataObject syncDataObject, bool tagAsRecentlyUsed = false)
		{
			return await _onlineBackend.CreateSyncDataObject(syncDataObject, tagAsRecentlyUsed);
		}

		/// <summary>
		/// Overridable counterpart of UpdateSyncDataObject; the tag flag is passed through as
		/// given.
		/// </summary>
		public virtual async Task<DataObjectTag> UpdateDataObject(IDataObject dataObject, bool tagAsRecentlyUsed = false)
		{
			return await _onlineBackend.UpdateDataObject(dataObject, tagAsRecentlyUsed);
		}

		/// <summary>
		/// The parent type and guid identify the owning record; the dependent object itself is
		/// forwarded unchanged.
		/// </summary>
		public virtual async Task<DataObjectTag> UpdateDependentDataObject(ObjectTypeName parentObjectTypeName,
		                                                                   GUID parentGguid, IDataObject dataObject)
		{
			return await _onlineBackend.UpdateDependentDataObject(parentObjectTypeName, parentGguid, dataObject);
		}

		/// <summary>
		/// Not virtual, so sync updates cannot be redirected by a subclass.
		/// </summary>
		public async Task<DataObjectTag> UpdateSyncDataObject(IDataObject syncDataObject, bool tagAsRecentlyUsed = false)
		{
			return await _onlineBackend.UpdateSyncDataObject(syncDataObject, tagAsRecentlyUsed);
		}

		/// <summary>
		/// Takes no token and returns no value; any failure surfaces only through the awaited Task.
		/// </summary>
		public virtual async Task DeleteDataObject(IDataObject dataObject)
		{
			await _onlineBackend.DeleteDataObject(dataObject);
		}

		public virtual async Task MarkDataObjectAsRecentlyUsed(ObjectTypeName objectTypeName, GUID gguid,
		                                                       CancellationToken? cancellationToken = default(CancellationToken?))
		{
			await _onlineBackend.MarkDataObjectAsRecentlyUsed(objectTypeName, gguid);
		}

		/// <summary>
		/// The default page size here is 50, unlike the 100 used by the list and dossier methods; a
		/// null objectTypeNames is forwarded as null.
		/// </summary>
		public virtual async Task<SmartSearchResult> SmartSearch(string searchTerm,
		                                                         IEnumerable<ObjectTypeName> objectTypeNames = null, int page = 1,
		                                                         int entriesPerPage = 50,
		                                                         CancellationToken? cancellationToken = default(CancellationToken?))
		{
			return await _onlineBackend.SmartSearch(searchTerm, objectTypeNames, page, entriesPerPage, cancellationToken);
		}

		/// <summary>
		/// The caller owns outputFile; it is passed straight to the online backend and nothing here
		/// opens, closes or deletes it.
		/// </summary>
		public virtual async Task DownloadDocument(GUID gguid, ICrossPlatformFile outputFile,
		                                           CancellationToken? cancellationToken = default(CancellationToken?))
		{
			await _onlineBackend.DownloadDocument(gguid, outputFile, cancellationToken);
		}

		/// <summary>
		/// The etag and file extension are forwarded verbatim together with the file handle, with
		/// no checks applied here.
		/// </summary>
		public virtual async Task UpdateFile(ObjectTypeName objectTypeName, GUID gguid, string etag,
		                                     ICrossPlatformFile file, string fileExtension,
		                                     CancellationToken? cancellationToken = default(CancellationToken?))
		{
			await _onlineBackend.UpdateFile(objectTypeName, gguid, etag, file, fileExtension, cancellationToken);
		}

		/// <summary>
		/// The token is passed by name, so any optional parameters that sit before it in the online
		/// signature keep their own defaults.
		/// </summary>
		public async Task DownloadDataObjectFile(ObjectTypeName objectTypeName, GUID gguid,
		                                         ICrossPlatformFile outputFile,
		                                         CancellationToken? cancellationToken = default)
		{
			await _onlineBackend.DownloadDataObjectFile(objectTypeName, gguid, outputFile, cancellationToken: cancellationToken);
		}

		/// <summary>
		/// Not virtual, so formatted field content is always read from the online backend.
		/// </summary>
		public async Task<BinaryResponse> GetFormattedFieldContent(ObjectTypeName objectTypeName, GUID guid, FieldName fieldName,
		                                                           CancellationToken? cancellationToken = null)
		{
			return await _onlineBackend.GetFormattedFieldContent(objectTypeName, guid, fieldName);
		}

		/// <summary>
		/// Virtual, unlike the read counterpart above; the stream provider and etag are handed on
		/// without being read here.
		/// </summary>
		public virtual async Task UpdateFormattedFieldContent(ObjectTypeName objectTypeName, GUID guid, FieldName fieldName,
		                                                      IStreamProvider contentStreamProvider, string etag,
		                                                      CancellationToken? cancellationToken = null)
		{
			await _onlineBackend.UpdateFormattedFieldContent(objectTypeName, guid, fieldName, contentStreamProvider, etag,
			                                                 cancellationToken);
		}

		/// <summary>
		/// Not virtual and without a token, so duplicate candidates are always looked up online.
		/// </summary>
		public async Task<DataObjectList> GetDuplicatedAddressCandidates(IDataObject dataObject)
		{
			return await _onlineBackend.GetDuplicatedAddressCandidates(dataObject);
		}

		/// <summary>
		/// A null limit and a null query are forwarded as null.
		/// </summary>
		public virtual async Task<IDataObjectList> GetRecentlyUsedDataObjectList(ObjectTypeName objectTypeName,
		                                                                         IReadOnlyCollection<FieldName> fields = null,
		                                                                         Query query = null, int? limit = default(int?),
		                                                                         CancellationToken? cancellationToken =
			                                                                         default(CancellationToken?))
		{
			return await _onlineBackend.GetRecentlyUsedDataObjectList(objectTypeName, fields, query, limit, cancellationToken);
		}

		public async Task<AutoNumber> GenerateAutoNumber(ObjectTypeName sourceObjectTypeName, FieldName fieldName,
		                                                 CancellationToken? cancellationToken = default(CancellationToken?))
		{
			return await _onlineBackend.GenerateAutoNumber(sourceObjectTypeName, fieldName);
		}

		/// <summary>
		/// Positional forwarding again: objectTypes, searchTerm and orderBy must stay in the same
		/// order as in the online signature.
		/// </summary>
		public virtual async Task<DataObjectList> GetDossier(ObjectTypeName objectTypeName, GUID gguid,
		                                                     IEnumerable<ObjectTypeName> objectTypes = null,
		                                                     string searchTerm = null,
		                                                     IEnumerable<IQueryOrdering> orderBy = null, int page = 1,
		                                                     int entriesPerPage = 100,
		                                                     CancellationToken? cancellationToken = default(CancellationToken?))
		{
			return await _onlineBackend.GetDossier(objectTypeName, gguid, objectTypes, searchTerm, orderBy, page, entriesPerPage,
			                                       cancellationToken);
		}

		/// <summary>
		/// Not virtual; the includeCorporateDossier flag has no default and must always be supplied
		/// by the caller.
		/// </summary>
		public async Task<DataObjectList> GetCollectionDossier(GUID gguid, bool includeCorporateDossier,
		                                                       IEnumerable<ObjectTypeName> objectTypes = null,
		                                                       string searchTerm = null, int page = 1, int entriesPerPage = 100,
		                                                       CancellationToken? cancellationToken = default(CancellationToken?))
		{
			return await _onlineBackend.GetCollectionDossier(gguid, includeCorporateDossier, objectTypes, searchTerm, page,
			                                                 entriesPerPage, cancellationToken);
		}

		/// <summary>
		/// Unlike InitializeMapViewSession, this does not call CheckOnlineStatus, so it goes
		/// straight to the online backend; a null clusterLevel is passed on unchanged.
		/// </summary>
		public async Task<GeoSessionDataList> OpenInitializeMapViewSession(string viewId, int? clusterLevel = null,
		                                                                   CancellationToken? cancellationToken = null)
		{
			return await _onlineBackend.OpenInitializeMapViewSession(viewId, clusterLevel, cancellationToken);
		}
	}
}
