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
using LorleRix.DomainEntity.Query.MetricQuery;
using LorleRix.DomainEntity.Registry;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Tagging;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Utilities;
using LorleRix.Backend.Utilities.Constants;
using LorleRix.Backend.Utilities.Filenames;
using LorleRix.Backend.Services.Querying;
using LorleRix.Backend.Services.Querying.SqlBuilder;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.Backend.Services.Querying.Modifiers;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Dates;
using LorleRix.DomainEntity.Activity;
using LorleRix.DomainEntity.ContactsInShop;
using LorleRix.DomainEntity.Shop;
using LorleRix.Backend.Session;
using LorleRix.Backend.Services.Http;
using VelreRa.WebClient.Http.Cookies;
using VelreRa.WebClient.Http;
using VelreRa.Serialization.Json;
using System.Security.Cryptography;
using LorleRix.Backend.Exceptions;
using System.Threading;
using VelreRa.Storage;
using VelreRa;
using VelreRa.WebClient.Client;
using System.Net.Http;
using VelreRa.WebClient.Http.Headers;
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
            SqlQueryBuilderFactory = sqlQueryBuilderFactory;
            TeamFilterSerializer = teamFilterSerializer;
            QueryFilterSerializer = queryFilterSerializer;
            QueryModifierService = queryModifierService;
            ServerFeatureSet = serverFeatureSet;
            SmartTagFilterSerializer = smartTagFilterSerializer;
            BackendDateTimeHandler = backendDateTimeHandler;
        }

        /// <summary>
        /// The cancellation token is accepted but not passed on, so a login check cannot be
        /// cancelled from here.
        /// </summary>
        public async Task CheckLogin(CancellationToken? cancellationToken = null)
        {
            await CheckOnlineConstraints();
        }

        public async Task<DataObjectDescription> GetDescription(ObjectTypeName objectType, CancellationToken? cancellationToken = null)
        {
            // Descriptions are always read from the meta repository, whatever repository the
            // caller might otherwise use.
            return await Description(objectType, RepositoryType.RepoMeta, cancellationToken);
        }

        public async Task<Schema> GetSchema(ObjectTypeName objectTypeName, CancellationToken? cancellationToken = null)
        {
            ResourceUri objectTypeSchemaResourceUri = ClientRestResourceUris.ObjectTypeSchema(objectTypeName);
            HttpGetRequest httpGetRequest = new HttpGetRequest(objectTypeSchemaResourceUri);

            // Any status other than OK goes to HandleRestError; if that returns instead of
            // throwing, the schema is built from whatever bytes the error response carried.
            BinaryResponse binaryResponse = await SendRequest(httpGetRequest, cancellationToken);
            if (binaryResponse.StatusCode != HttpStatusCode.OK)
            {
                HandleRestError(binaryResponse);
            }
            byte[] response = binaryResponse.Bytes;

            // The schema keeps the raw response bytes, so parsing happens inside Schema rather
            // than here.
            Schema schema = new Schema(ObjectType.Create(objectTypeName), objectTypeName, response);
            return schema;
        }

        /// <summary>
        /// The entriesPerPage argument is not used by this implementation; the view list is
        /// requested unpaged, and subclasses can override this method.
        /// </summary>
        public virtual async Task<IViewObjectList> GetViewList(ObjectTypeName objectTypeName, int? entriesPerPage = null)
        {
            ResourceUri objectTypeViewUri = ClientRestResourceUris.ObjectTypeViews(objectTypeName);
            HttpGetRequest httpGetRequest = new HttpGetRequest(objectTypeViewUri);

            // Unlike most calls in this class, this request is sent without a cancellation token.
            BinaryResponse binaryResponse = await SendRequest(httpGetRequest);
            if (binaryResponse.StatusCode != HttpStatusCode.OK)
            {
                HandleRestError(binaryResponse);
            }
            byte[] response = binaryResponse.Bytes;

            ViewTypeList viewTypeList = ViewTypeList.ViewTypeListFromJson(response);
            ViewObjectList viewObjects = ViewObjectList.Create(viewTypeList);
            return viewObjects;
        }

        /// <summary>
        /// The status code is not checked here, so an error response body is handed straight to the
        /// JSON parser.
        /// </summary>
        public async Task<IViewObjectList> GetCalendarViewList(CancellationToken? cancellationToken = null)
        {
            ResourceUri calendarViewListUri = ClientRestResourceUris.CalendarViewId();
            HttpGetRequest getRequest = new HttpGetRequest(calendarViewListUri);
            BinaryResponse response = await SendRequest(getRequest);
            byte[] respBytes = response.Bytes;

            ViewTypeList viewTypeList = ViewTypeList.ViewTypeListFromJson(respBytes);
            ViewObjectList viewObjects = ViewObjectList.Create(viewTypeList);
            return viewObjects;
        }

        public async Task<IViewObject> GetCalendarViewObject(GUID gguid, CancellationToken? cancellationToken = null)
        {
            // The online constraints are checked before the view is read, so a call that is not
            // allowed fails before any request is sent.
            await CheckOnlineConstraints();

            ResourceUri calendarViewId = ClientRestResourceUris.CalendarViewId();
            // The view is addressed as a child of the calendar view resource, e.g. the calendar
            // view id resource followed by the given GUID.
            ResourceUri objectTypeViewUri = calendarViewId.At(gguid);

            HttpGetRequest httpGetRequest = new HttpGetRequest(objectTypeViewUri);
            // The fields option is sent with its own name as the value, as in the other record
            // reads in this class.
            httpGetRequest.AddQueryParameter(Constants.RestConstants.FieldsQueryOption, Constants.RestConstants.FieldsQueryOption);
            BinaryResponse httpResponse = await SendRequest(httpGetRequest);

            if (httpResponse.StatusCode != HttpStatusCode.OK)
            {
                HandleRestError(httpResponse);
            }
            byte[] respBytes = httpResponse.Bytes;

            ViewTypeList viewTypeList = ViewTypeList.ViewTypeListFromJson(respBytes);
            ViewObjectList viewObjectList = ViewObjectList.Create(viewTypeList);
            // The response is parsed as a list and only the first entry is returned; an empty list
            // makes this indexer call fail rather than return null.
            return viewObjectList[0];
        }

        public async Task<IViewObjectList> GetMapViewList()
        {
            ResourceUri mapViewListUri = ClientRestResourceUris.MapViewId();
            HttpGetRequest getRequest = new HttpGetRequest(mapViewListUri);
            BinaryResponse response = await SendRequest(getRequest);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                HandleRestError(response);
            }
            byte[] respBytes = response.Bytes;

            ViewTypeList viewTypeList = ViewTypeList.ViewTypeListFromJson(respBytes);
            ViewObjectList viewObjects = ViewObjectList.Create(viewTypeList);
            return viewObjects;
        }


        public async Task<MapViewSession> InitializeMapViewSession(MapViewSessionParameters mapViewSessionParameters)
        {
            // Only parameters that differ from their defaults become POST fields, so the server
            // applies its own defaults for the rest.
            List<HttpPostStringBody> postStringBodies = BackendRequestHelper.BuildNonDefaultHttpStringBodiesFromObject(mapViewSessionParameters);

            ResourceUri geoSessionDataUri = await ClientResourceUris.GeoSessionDataUri();
            HttpPostRequest httpPostRequest = new HttpPostRequest(geoSessionDataUri, bodies: postStringBodies);

            // The status code is not checked; the session is parsed from whatever body comes back.
            BinaryResponse httpResponse = await SendRequest(httpPostRequest);
            byte[] respBytes = httpResponse.Bytes;

            MapViewSession mapViewSession = MapViewSession.CreateFromJsonData(respBytes);
            return mapViewSession;
        }

        /// <summary>
        /// The returned session is parsed from the DELETE response and is a new object, not the
        /// instance that was passed in.
        /// </summary>
        public async Task<MapViewSession> CloseMapViewSession(MapViewSession mapViewSession)
        {
            ResourceUri geoSessionsUri = await ClientResourceUris.GeoSessionsUri();
            HttpDeleteRequest httpDeleteRequest = new HttpDeleteRequest(geoSessionsUri);

            // DELETE /rest/GeoSessions/{geoSessionId}
            httpDeleteRequest.ResourceUri.SetLastComponent(mapViewSession.Id);

            BinaryResponse httpResponse = await SendRequest(httpDeleteRequest);

            byte[] respBytes = httpResponse.Bytes;
            MapViewSession mapViewSessionInfo = MapViewSession.CreateFromJsonData(respBytes);

            return mapViewSessionInfo;
        }

        public async Task<DataObjectList> GetViewContent(ObjectTypeName objectTypeName, GUID gguid, string searchTerm = null,
            IReadOnlyCollection<SmartTag> smartTags = null
            , IReadOnlyCollection<FieldName> fields = null, IEnumerable<IQueryOrdering> orderBy = null, int page = 1,
            int entriesPerPage = 100, bool includeDeactivatedContacts = false, CancellationToken? cancellationToken = null)
        {

            // The path is built as objectType/{gguid}/Resultlist, and the components must be added
            // in this order.
            ResourceUri objectType = ClientRestResourceUris.ObjectType(objectTypeName);
            HttpGetRequest getRequest = new HttpGetRequest(objectType);
            getRequest.ResourceUri.AddComponent(gguid);
            getRequest.ResourceUri.AddComponent("Resultlist");
            // Paging values are sent as plain decimal strings, e.g. page 2 with 100 entries
            // becomes "2" and "100".
            getRequest.AddQueryParameter(Constants.RestConstants.PageQueryOption, "" + page);
            getRequest.AddQueryParameter(Constants.RestConstants.EntriesPerPageQueryOption, "" + entriesPerPage);
            getRequest.AddQueryParameter(Constants.RestConstants.FieldsQueryOption, Constants.RestConstants.FieldsQueryOption);

            Query searchTermQuery = null;
            bool mergeSearchTermFilter = false;
            // A null or empty search term adds no filter at all; the search-term query builder may
            // also return null, and then the filter is skipped too.
            if (!string.IsNullOrEmpty(searchTerm))
            {
                searchTermQuery = await SqlQueryBuilderFactory.CreateSearchTermQuery(objectTypeName, searchTerm, mergeOpenSqlAndParameters: true, cancellationToken: cancellationToken);
                if (searchTermQuery != null)
                {
                    mergeSearchTermFilter = true;
                }
            }

            // When smart tags are present, the search term, field list and ordering are all left
            // to the smart tag serializer; the fields and orderBy arguments are not applied on
            // this path.
            if (smartTags != null && smartTags.Count > 0)
            {
                await SmartTagFilterSerializer.SerializeSmartTagFilter(objectTypeName, getRequest.ResourceUri, smartTags, searchTermQuery, mergeSearchTermFilter, cancellationToken);
            }
            else
            {
                // With a search term, the field list and ORDER BY clause are added to the search
                // query itself before it is serialized into the filter.
                if (searchTermQuery != null)
                {
                    // sort and add here because smart tag filter includes it already inside each [tag] clause, to append the searchTerm to each [tag] clause
                    if (fields != null)
                    {
                        searchTermQuery = await searchTermQuery.AppendFieldNamesClause(objectTypeName, fields, cancellationToken);
                    }
                    searchTermQuery = await searchTermQuery.AppendOrderByClause(orderBy, cancellationToken);
                    await QueryFilterSerializer.SerializeQuery(searchTermQuery, getRequest.ResourceUri);
                }
                else if (fields != null)
                {
                    // fields if there was no searchTerm (because the searchterm query may include the fields already from the searchterm query builder)
                    await QueryFilterSerializer.AppendFieldNamesClause(objectTypeName, fields, getRequest.ResourceUri, cancellationToken);
                }

                // orderBy is also sent as a separate query option, even when it was already added
                // to the search query above.
                if (orderBy != null && orderBy.Count() > 0)
                {
                    getRequest.AddQueryParameter(Constants.RestConstants.OrderByQueryOption, BackendRequestHelper.CreateOrderByValue(orderBy));
                }
            }
            // The date-time packing mode is added after all filters, so it is part of the final
            // request.
            await BackendDateTimeHandler.AddDateTimePackingMode(getRequest);

            BinaryResponse httpResponse;
            // Deactivated contacts are included only by turning off the server's default filters;
            // otherwise the defaults stay in effect.
            if (includeDeactivatedContacts == false)
            {
                httpResponse = await SendRequest(getRequest, cancellationToken);
            }
            else
            {
                getRequest.AddQueryParameter(Constants.RestConstants.FilterDefaultsQueryOption, Constants.RestConstants.FalseConstant);
                httpResponse = await SendRequest(getRequest, cancellationToken);
            }

            if (httpResponse.StatusCode != HttpStatusCode.OK)
            {
                HandleRestError(httpResponse);
            }
            byte[] respBytes = httpResponse.Bytes;

            // The list is always parsed with the second flag set to true here.
            DataObjectList list = await BackendDeserializers.CreateDataObjectListFromResponseData(respBytes, true);
            return list;
        }

        public async Task<PublicHolidayCollection> GetPublicHolidays(DateTime startInterval, DateTime endInterval, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // The delegate receives an etag but uses the captured cachedEtag for the If-None-Match
            // header instead.
            PublicHolidayCollection result = await CachedRead(async etag =>
            {
                HttpRequest getPublicHolidays = new HttpGetRequest(ClientRestResourceUris.CalendarPublicHolidays());
                await BackendDateTimeHandler.AddDateTimePackingMode(getPublicHolidays);

                // Only the date parts of the interval are sent, formatted as ISO 8601 dates, so
                // any time of day in the arguments is ignored.
                getPublicHolidays.AddQueryParameter(Constants.RestConstants.StartDateQueryOption, startInterval.ToIso8601Date());
                getPublicHolidays.AddQueryParameter(Constants.RestConstants.EndDateQueryOption, endInterval.ToIso8601Date());
                getPublicHolidays.Headers.Add(VelreRa.WebClient.Http.Headers.RestIdCacheRequest.FromString(Constants.RestConstants.IfNoneMatchHeaderField, cachedEtag));

                var responseData = await SendRequest(getPublicHolidays, cancellationToken);

                // Only OK carries a new collection that is cached; every other status, including
                // errors, is handed to CachedRead as NotModified so it falls back to the cached
                // copy.
                switch (responseData.StatusCode)
                {
                    case HttpStatusCode.OK:
                        var holidayCollection = JsonDataDecoder.FromJson<PublicHolidayCollection>(responseData.Bytes);
                        return new CachedReadResponse<PublicHolidayCollection>(responseData, holidayCollection, cache: true);

                    default:
                        return new CachedReadResponse<PublicHolidayCollection>(responseData, statusCodeToLoad: HttpStatusCode.NotModified);
                }

            }, cachedEtag);

            return result;
        }

        public async Task<IDataObject> ReloadDataObject(ObjectTypeName objectTypeName, GUID gguid,
            bool tagAsRecentlyUsed = false,
            bool includeMaxJournalId = false,
            bool includeIsFavorite = false,
            CancellationToken? cancellationToken = null)
        {
            // The component list is created once per call and filled by the delegate below, so the
            // delegate is expected to run once; running it again would append the GUID and
            // local-GUID components a second time.
            List<HttpUriComponent> resourceComponents = new List<HttpUriComponent>()
            {
                new HttpUriComponent(ClientRestResourceUris.ObjectType(objectTypeName))
            };

            return await BackendObjectHelper.GetObject(this, gguid,
                                (guid) =>
                                {
                                    // The captured gguid is used rather than the guid passed to
                                    // the delegate.
                                    HttpUriComponent guidComponent = new HttpUriComponent(gguid);
                                    resourceComponents.Add(guidComponent);
                                    HttpUriComponent localGuidComponent = new HttpUriComponent(Constants.ObjectRetrievalConstants.LocalGuidComponent);
                                    resourceComponents.Add(localGuidComponent);
                                    return resourceComponents;
                                },
                                this.BackendDateTimeHandler,
                                tagAsRecentlyUsed,
                                includeMaxJournalId,
                                includeIsFavorite,
                                cancellationToken: cancellationToken
                            );
        }

        public async Task DeleteDataObject(IDataObject dataObject)
        {
            await BackendRequestHelper.DeleteDataObject(this, dataObject);
        }

        public async Task DeleteDataObject(DataObjectTag dataObject)
        {
            await BackendRequestHelper.DeleteDataObject(this, dataObject);
        }

        /// <summary>
        /// The record is sent as two POST fields: the module's server type and the GUID.
        /// </summary>
        public async Task MarkDataObjectAsRecentlyUsed(ObjectTypeName objectTypeName, GUID gguid, CancellationToken? cancellationToken = null)
        {
            ResourceUri markRecentItemUri = ClientResourceUris.RecentlyUsed();

            HttpPostRequest postRecentItem = new HttpPostRequest(markRecentItemUri);

            HttpPostStringBody objectTypeBody = HttpPostStringBody.CreateFromString(Constants.RestConstants.ModuleTypeBodyField, ModuleType.ServerType(objectTypeName));
            HttpPostStringBody guidFieldBody = HttpPostStringBody.CreateFromString(Constants.RestConstants.GuidBodyField, gguid);

            postRecentItem.AddStringBody(objectTypeBody);
            postRecentItem.AddStringBody(guidFieldBody);

            // The response is ignored, so a failed mark never reaches the caller.
            HttpResponse httpResponse = await SendRequest(postRecentItem, cancellationToken);
            // not checking whether successful or not
        }

        /// <summary>
        /// The file goes to the archive-file resource as a multipart stream, and the server's JSON
        /// reply is read as the GUID of the stored file.
        /// </summary>
        public async Task<GUID> UploadFile(Stream streamToUpload, string fileExtension, CancellationToken? cancellationToken = null)
        {
            ResourceUri archiveFileUri = BackendRequestHelper.CreateArchivefileUri();

            HttpPostRequest postRequest = new HttpPostRequest(archiveFileUri);

            // Filename without extension required, rest will append extension automatically which it will find in our post file mime
            Filename tempLocalFilename = new Filename(Constants.RestConstants.TemporaryFilename, null, true);

            HttpStreamPart streamPart = HttpStreamPart.Create(Constants.RestConstants.FileUploadField, tempLocalFilename, streamToUpload, fileExtension);
            postRequest.AddStreamPart(streamPart);

            HttpPostJsonDataRequest<GUID> jsonResponse = await PostRequestIntern<GUID>(postRequest, cancellationToken);
            GUID fileGuid = jsonResponse.Data;
            return fileGuid;
        }

        public async Task<IDataObject> GetLinkedDataObject(ObjectTypeName sourceObjectTypeName, GUID sourceGuid,
            ObjectTypeName targetObjectTypeName, LinkQueryDescription linkQueryDescription, bool considerUncommittedRecords = false, IReadOnlyCollection<FieldName> fields = null, CancellationToken? cancellationToken = null)
        {

            // /rest/{module}/{moduleRecId}/LinkRootQuery/{link}/Links/{linkId}
            ResourceUri linkTableUri = ClientRestResourceUris.ObjectType(sourceObjectTypeName);
            HttpGetRequest getRequest = new HttpGetRequest(linkTableUri);
            getRequest.ResourceUri.AddComponent(sourceGuid);
            getRequest.ResourceUri.AddComponent("LinkRootQuery");
            getRequest.AddQueryParameter(Constants.RestConstants.FieldsQueryOption, Constants.RestConstants.FieldsQueryOption);


            // The path continues as {source}/{guid}/LinkRootQuery/{root
            // query}/{link}/{target}/{links}/{link name}, and the component order must match this.
            getRequest.ResourceUri.AddComponent(linkQueryDescription.LinkRootQueryName.Value);
            getRequest.ResourceUri.AddComponent(Constants.RestConstants.LinkComponent);
            getRequest.ResourceUri.AddComponent(targetObjectTypeName);
            getRequest.ResourceUri.AddComponent(Constants.RestConstants.LinksComponent);
            getRequest.ResourceUri.AddComponent(linkQueryDescription.LinkName);

            if (considerUncommittedRecords)
            {
                getRequest.AddQueryParameter(Constants.RestConstants.ConsiderUncommittedRecordsQueryOption, Constants.RestConstants.BoolTrueQueryOption);
            }

            // When fields are given, a second fields parameter is added after the placeholder one
            // set above.
            if (fields != null)
            {
                string fieldsString = BackendRequestHelper.CreateFieldsString(fields);
                getRequest.AddQueryParameter(Constants.RestConstants.FieldsQueryOption, fieldsString);
            }

            await BackendDateTimeHandler.AddDateTimePackingMode(getRequest);

            HttpPostJsonDataRequest<DataObject> jsonResponse = await GetRequestIntern<DataObject>(getRequest, cancellationToken);
            DataObject dataObject = jsonResponse.Data;

            // A null result is returned as is; otherwise its object type is set to the target,
            // because the link response does not carry it.
            if (dataObject != null)
            {
                dataObject.ObjectType = ObjectType.Create(targetObjectTypeName);
            }

            return dataObject;
        }

        public async Task<DataObjectTag> CreateDataObject(IDataObject dataObject, bool tagAsRecentlyUsed = false)
        {
            // The online constraints are checked before anything is serialized, so no request is
            // sent if they fail.
            await CheckOnlineConstraints();

            HttpPostJsonDataRequest<Dictionary<string, object>> jsonDataRequest = ObjectSerializers.SerializeObjectForCreate(dataObject);

            ResourceUri objectTypeUri = ClientRestResourceUris.ObjectType(dataObject.ObjectType.ServerType);
            jsonDataRequest.ResourceUri = objectTypeUri;
            // The current session user's name is always sent as the login field of a new record.
            jsonDataRequest.AddStringBody(Constants.RestConstants.LoginField, BackendSession.UserName);
            if (tagAsRecentlyUsed)
            {
                jsonDataRequest.AddStringBody(Constants.RestConstants.ShowInSearchResultField, Constants.RestConstants.TrueAsString);
            }

            await BackendDateTimeHandler.AddDateTimePackingMode(jsonDataRequest);

            HttpPostJsonDataRequest<long?> postResponse = await PostRequestIntern<long?>(jsonDataRequest);
            GUID newGuid = null;
            long? objectId = null;
            // With a numeric id from the server, the GUID is rebuilt from the local GUID plus that
            // id; without one, the object id is set to -1 and a namespace-based GUID is used
            // instead.
            if (postResponse.Data != null)
            {
                objectId = postResponse.Data;
                newGuid = GUIDFactory.CreateWithObjectId(dataObject.Guid.Value, (long)objectId);
            }
            else
            {
                objectId = -1;
                newGuid = GUIDFactory.CreateWithNamespaceGuid(dataObject.Guid.Value);
            }

            DataObjectTag dataObjectTag = DataObjectTag.Create(dataObject, newGuid, objectId);
            return dataObjectTag;
        }

        public async Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, Query query, string searchTerm = "", IReadOnlyCollection<SmartTag> smartTags = null,
            int page = 1,
            int entriesPerPage = 100,
            IReadOnlyCollection<FieldName> fields = null,
            bool excludePrivateForeignRecords = false,
            bool includeUncommittedRecords = false,
            CancellationToken? cancellationToken = null)

        {
            ResourceUri dataTypeListUri = ClientRestResourceUris.ObjectType(objectTypeName);
            HttpGetRequest getRequest = new HttpGetRequest(dataTypeListUri);
            BackendRequestHelper.SetIncludeUncommittedRecordsQueryOption(getRequest, includeUncommittedRecords);

            Query searchTermQuery = null;
            bool mergeSearchTermFilter = false;
            // An empty search term, the default, adds no search filter.
            if (!string.IsNullOrEmpty(searchTerm))
            {
                searchTermQuery = await SqlQueryBuilderFactory.CreateSearchTermQuery(objectTypeName, searchTerm, mergeOpenSqlAndParameters: true, cancellationToken: cancellationToken);
                if (searchTermQuery != null)
                {
                    mergeSearchTermFilter = true;
                }
            }

            // With smart tags, the search term goes into the tag filter and is not merged into
            // query.
            if (smartTags != null && smartTags.Count > 0)
            {
                await SmartTagFilterSerializer.SerializeSmartTagFilter(objectTypeName, getRequest.ResourceUri, smartTags, searchTermQuery, mergeSearchTermFilter, cancellationToken);
            }
            else if (searchTermQuery != null)
            {
                if (query == null)
                {
                    // A null query is replaced with an empty one so that the search clause can be
                    // AND-combined.
                    query = new Query();
                }

                query = query.AppendAndClause(searchTermQuery);
            }

            if (fields != null)
            {
                getRequest.AddQueryParameter(Constants.RestConstants.FieldsQueryOption, BackendRequestHelper.CreateFieldsString(fields));
            }

            // Set objectType level filtering for this specific module
            if (QueryModifierService.HasServerSideModifier(objectTypeName))
            {
                QueryModifierService.ApplyModifier(objectTypeName, ref query);
                await QueryFilterSerializer.SerializeQuery(query, getRequest.ResourceUri);
            }

            DataObjectList dataList = await BackendRequestHelper.GetDataObjectListInternal(this, getRequest, page, entriesPerPage, cancellationToken);

            if (excludePrivateForeignRecords)
            {
                // Private foreign records are removed on the client after paging, so a page can
                // hold fewer entries than entriesPerPage.
                dataList = dataList.FilterPrivateForeignRecords();
            }

            return dataList;
        }

        public async Task<DataObjectList> GetDataObjectsByInterval(ObjectTypeName objectTypeName, DateTime intervalStartTime,
            DateTime intervalEndTime, string orderByField, int limit = 100, IReadOnlyCollection<FieldName> fields = null, TeamFilter teamFilter = null, CancellationToken? cancellationToken = null)
        {
            ResourceUri dataObjectUri = ClientRestResourceUris.ObjectType(objectTypeName);
            HttpGetRequest getRequest = new HttpGetRequest(dataObjectUri);

            if (fields != null)
            {
                getRequest.AddQueryParameter(Constants.RestConstants.FieldsQueryOption, BackendRequestHelper.CreateFieldsString(fields));
            }
            // The team filter is serialized before the interval path component is added.
            if (teamFilter != null)
            {
                await TeamFilterSerializer.SerializeTeamFilter(ObjectType.Create(objectTypeName), teamFilter, getRequest.ResourceUri);
            }

            getRequest.ResourceUri.AddComponent(Constants.RestConstants.IntervalComponent);

            getRequest.AddQueryParameter(Constants.RestConstants.OrderByQueryOption, orderByField);
            // Both interval bounds are converted to UTC first, then formatted with the REST
            // date-time format.
            getRequest.AddQueryParameter(Constants.RestConstants.IntervalStartQueryOption, intervalStartTime.ToUniversalTime().ToString(DateTimeFormats.LocalDateTimeStringRestFormat));
            getRequest.AddQueryParameter(Constants.RestConstants.IntervalEndQueryOption, intervalEndTime.ToUniversalTime().ToString(DateTimeFormats.LocalDateTimeStringRestFormat));
            getRequest.AddQueryParameter(Constants.RestConstants.LimitQueryOption, "" + limit);

            List<DataObject> dataObjects = new List<DataObject>();

            await BackendDateTimeHandler.AddDateTimePackingMode(getRequest);

            // The loop follows NextRequest until the server returns none, gathering every page in
            // memory; limit applies per request, not to the total.
            while (getRequest != null)
            {
                HttpPostJsonDataRequest<DataObjectList> jsonResponse = await GetRequestIntern<DataObjectList>(getRequest, cancellationToken);
                HttpGetRequest nextRequest = jsonResponse.NextRequest;
                DataObjectList tmpList = jsonResponse.Data;

                foreach (DataObject item in tmpList)
                {
                    dataObjects.Add(item);
                }

                getRequest = nextRequest;
            }

            return new DataObjectList(dataObjects);
        }

        abstract public Task<ObjectTypeMetadataCollection> GetMetadata(IEnumerable<ObjectTypeName> objectTypeNames, string cachedEtag = null, CancellationToken? cancellationToken = null);

        abstract public Task<SyncInfo> GetSyncInfo(ObjectTypeName objectTypeName, string cachedEtag = null, CancellationToken? cancellationToken = null);

        abstract public Task<IViewObject> GetViewObject(ObjectTypeName objectTypeName, GUID gguid, CancellationToken? cancellationToken = null);

        abstract public Task<IDataObject> GetDataObject(ObjectTypeName objectTypeName, GUID gguid, bool tagAsRecentlyUsed = false, bool includeMaxJournalId = false,
            bool includeIsFavorite = false, IReadOnlyCollection<FieldName> fields = null, string cachedEtag = null, CancellationToken? cancellationToken = null);

        abstract public Task<DataObjectTag> CreateSyncDataObject(IDataObject syncDataObject, bool tagAsRecentlyUsed = false);

        abstract public Task<DataObjectTag> UpdateSyncDataObject(IDataObject syncDataObject, bool tagAsRecentlyUsed = false);

        abstract public Task<DataObjectList> GetListForLocation(string sessionId, string tileId, string clusterCategory, string orderBy, bool includeDeactivatedContacts = false,
            CancellationToken? cancellationToken = null);

        abstract public Task<HierarchicalLinkParentList> GetLinkHierarchy(ObjectTypeName objectTypeName, GUID guid, string linkHierarchyId, CancellationToken? cancellationToken = null);

        abstract public Task<Stream> GetUserImage(GUID guid, int? imageSize = null);

        abstract public Task<BinaryResponse> GetUserImage(GUID guid, int? imageSize = null, CancellationToken? cancellationToken = null, string ifNoneMatchETag = null);

        abstract public Task<DataObjectList> GetDuplicatedAddressCandidates(IDataObject dataObject);

        abstract public Task<AddressImportResult> ImportContacts(ICrossPlatformFile mappingsFile, ICrossPlatformFile contactsCsvFile, string keyword,
            bool createPrivateRecords, bool createPublicRecords, IReadOnlyCollection<int> usersWithFullAccess, CancellationToken? cancellationToken = null);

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

        abstract public Task<IDataObject> CalculateTicketHotlineTimes(DateTime startDate, String priority, GUID serviceAgreementGuid = null, CancellationToken? cancellationToken = null);

        abstract public Task<DataObjectList> UvzCompanyNameSearch(string companyNameQuery, CancellationToken? cancellationToken = null);

        abstract public Task<UvzCompanyInfo> GetUvzCompanyInfo(string ebidNumber, CancellationToken? cancellationToken = null);

        abstract public Task<List<DatabaseDescription>> GetServerDatabases(CancellationToken? cancellationToken = null);

        abstract public Task<GUID> SendInvitationManagementRequest(InvitationManagementRequest request, CancellationToken? cancellationToken = null);

        abstract public Task SetEventRegistrationState(GUID registrationGuid, String registrationState, CancellationToken? cancellationToken = null);

        abstract public string ConvertSyncRecordEtagToBackendRecordEtag(string syncRecordEtag);
    }
}
