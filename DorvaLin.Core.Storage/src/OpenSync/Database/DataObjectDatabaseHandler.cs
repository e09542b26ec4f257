/*
 * Keeps business records in the offline sync database and reads them back for the interface it
 * implements. Every write wraps the record in an OpenSync data object that carries a change type
 * and a serialized delta. The contract resolver chosen for that delta separates local edits from
 * records already known to the server. Reads load rows from the store and then narrow them in
 * memory: the query modifier service turns the query into a filter and an ordering, a team filter
 * may drop records, and uncommitted records are dropped unless asked for. Most public members only
 * pass their arguments to private helpers and reorder them on the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using Newtonsoft.Json.Serialization;
using LorleRix.Backend;
using LorleRix.Backend.Services.Linking;
using LorleRix.Backend.Services.Querying.Modifiers;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Synchronization;
using LorleRix.Backend.Services.Querying.Columns;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.Calculators;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Common.Filtering;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.OpenSync.Database.Serialization;
using DorvaLin.Core.DSL.Model;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
    public sealed partial class DataObjectDatabaseHandler : OpenSyncDatabaseHandlerBase, IDataObjectDatabaseHandler
    {
        #region instance

        /// <summary>
        /// Turns a query's filter and ordering into the forms that FilterDataObjects and
        /// OrderDataObjects apply, once per object type on every read.
        /// </summary>
        private readonly IQueryModifierService _queryModifierService;
        private readonly ISession _session;
        private readonly LorleRix.Backend.Server.Feature.IServerFeatureSet _serverFeatureSet;
        private readonly IObjectTypeDefinitionRepository _definitionRepository;
        private readonly IBackendLinkHandler _backendLinkHandler;
        private readonly ISyncDatabaseHandler _syncDatabaseHandler;
        private readonly ILinkDatabaseHandler _linkDatabaseHandler;
        private readonly ILocalCalculators _localCalculators;
        private readonly OfflineDataObjectUtil _dataObjectUtil;
        /// <summary>
        /// Used for local edits, in UpdateDataObject and for dependents that already exist in the
        /// store.
        /// </summary>
        private readonly IContractResolver _dataObjectDeltaContractResolver;
        /// <summary>
        /// Used for brand-new records and by StoreUpdatedDataObject, so those deltas are serialized
        /// differently from local edits.
        /// </summary>
        private readonly IContractResolver _dataObjectContractResolver;
        private readonly IContractResolver _dataObjectContentContractResolver;
        /// <summary>
        /// Not readonly because the TeamFilterEvaluatorFactory property fills it on first access.
        /// </summary>
        private ITeamFilterEvaluatorFactory _teamFilterEvaluatorFactory;
        private readonly ILogger _logger = LogManager.Get<DataObjectDatabaseHandler>();
        private static readonly IReadOnlyList<IQueryOrdering> DossierDefaultOrdering;

        #endregion
        #region Properties

        /// <summary>
        /// The factory is resolved from the container only on first use and then kept in the field
        /// for later calls.
        /// </summary>
        private ITeamFilterEvaluatorFactory TeamFilterEvaluatorFactory => _teamFilterEvaluatorFactory ?? (_teamFilterEvaluatorFactory = IOC.Resolve<ITeamFilterEvaluatorFactory>());

        /// <summary>
        /// Maps a parent object type to the child types stored under it; it is filled in the
        /// constructor and only read afterwards.
        /// </summary>
        private readonly Dictionary<ObjectTypeName, ObjectTypeName[]> _dependentTypesMap = new Dictionary<ObjectTypeName, ObjectTypeName[]>();

        #endregion
        #region Constructors

        /// <summary>
        /// The database repository goes to the base class, which supplies the connections used by
        /// every read and write here.
        /// </summary>
        public DataObjectDatabaseHandler(IDatabaseRepository databaseRepository, IQueryModifierService queryModifierService, OfflineDataObjectUtil dataObjectUtil,
            ISession session, LorleRix.Backend.Server.Feature.IServerFeatureSet serverFeatureSet, IObjectTypeDefinitionRepository definitionRepository, IBackendLinkHandler backendLinkHandler, 
            ISyncDatabaseHandler syncDatabaseHandler, ILinkDatabaseHandler linkDatabaseHandler, ILocalCalculators localCalculators)
            : base(databaseRepository)
        {
            _queryModifierService = queryModifierService;
            _dataObjectUtil = dataObjectUtil;
            _session = session;
            _serverFeatureSet = serverFeatureSet;
            _definitionRepository = definitionRepository;
            _backendLinkHandler = backendLinkHandler;
            _syncDatabaseHandler = syncDatabaseHandler;
            _linkDatabaseHandler = linkDatabaseHandler;
            _localCalculators = localCalculators;
			 
            // The three resolvers are built once per handler and shared by all of its calls.
            _dataObjectDeltaContractResolver = new SavingDataObjectForSyncContractResolver();
            _dataObjectContractResolver = new CreateDataObjectForSyncContractResolver();
            _dataObjectContentContractResolver = new DataObjectContentContractResolver();

            // Opportunity is the only parent with dependents, so GetDependentTypes returns an
            // empty array for every other type.
            _dependentTypesMap[ObjectTypeNames.Opportunity] = new[] { ObjectTypeNames.OpportunityPosition };
        }

        #endregion
        #region Interface implementations of IDataObjectDatabaseHandler

        public async Task<DataObjectTag> CreateDataObject(IDataObject dataObject)
        {
            // do not create with an own global unique id: the record gets a new one and is stored
            // as a pending create
            return await CreateDataObjectWithGuid(dataObject, GUID.Generate(), _dataObjectContractResolver);
        }

        public async Task StoreCreatedDataObject(IDataObject dataObject, GUID gguid)
        {
            // the server has created the record already, so it is stored under the server's id
            // without a pending change
            await CreateOfflineSaveableDataObjectWithGuid(dataObject, gguid);
        }

        /// <summary>
        /// Writes the id into the record before the OpenSync wrapper and its delta are built from
        /// it. The returned tag uses the gguid argument, so callers get the same id whether it was
        /// just generated or handed in.
        /// </summary>
        private async Task<DataObjectTag> CreateDataObjectWithGuid(IDataObject dataObject, GUID gguid, IContractResolver contractResolver)
        {
            // adopt new global unique id for data creation
            dataObject.SetField(FieldNames.Gguid, gguid.ToString());
            // a record being saved reads its GGUID from its original, which takes the id only through SetGuid
            (dataObject as SavingDataObject)?.SetGuid(gguid);
            var openSyncDataObject = _dataObjectUtil.CreateOpenSyncDataObject(dataObject);
            // Marking the wrapper as a create makes the sync send it as a new record rather than
            // as a change to an existing one.
            openSyncDataObject.ChangeType = SyncOperationType.Create;
            openSyncDataObject.ChangeDelta = EntityJsonConverter.Serialize<IDataObject>(dataObject, contractResolver);
            SetLastUsed(openSyncDataObject);

            // store the new instance
            await InsertOrReplaceDataObject(dataObject, openSyncDataObject);

            return new DataObjectTag(dataObject.ObjectTypeName, gguid);
        }

        /// <summary>
        /// The recently-used tag is off by default, so a plain read does not change the recently
        /// used list.
        /// </summary>
        public async Task<DataObject> GetDataObject(GUID gguid, ObjectTypeName objectTypeName, bool tagAsRecentlyUsed = false)
        {
            return await LoadDataObject(gguid, objectTypeName, tagAsRecentlyUsed);
        }

        /// <summary>
        /// Local edits are serialized with the delta resolver.
        /// </summary>
        public async Task UpdateDataObject(IDataObject dataObject)
        {
            await UpdateDataObject(dataObject, _dataObjectDeltaContractResolver); 
        }

        /// <summary>
        /// Same path as UpdateDataObject, but the delta is serialized with the resolver used for
        /// new records.
        /// </summary>
        public async Task StoreUpdatedDataObject(IDataObject dataObject)
        {
            await UpdateDataObject(dataObject, _dataObjectContractResolver);
        }

        private async Task UpdateDataObject(IDataObject dataObject, IContractResolver changeDeltaContractResolver)
        {
            // store the updated instance as an offline change carrying the serialized delta
            await RegisterCustomChangeDeltaForDataObject(dataObject, changeDeltaContractResolver);
        }

        public async Task DeleteDataObject(IDataObject dataObject)
        {
            // A record with no stored OpenSync row is left alone: no delete is queued and no error
            // is raised.
            var openSyncDataObject = await GetOpenSyncDataObjectForOfflineChange(dataObject);
            if (openSyncDataObject == null)
            {
                return;
            }

            // the record stays until the server has accepted the delete; reads skip it meanwhile
            openSyncDataObject.ChangeType = SyncOperationType.Delete;
            // The delta holds only the id, journal id and type, which is enough for the server to
            // find the record to delete.
            openSyncDataObject.ChangeDelta = EntityJsonConverter.Serialize(new SyncDataObjectChangeDelta
            {
                Guid = dataObject.GGUID,
                MaxJournalId = dataObject.MaxJournalId,
                ObjectTypeName = dataObject.ObjectTypeName
            });

            var connection = await GetConnectionAsync();
            // Insert-or-replace overwrites the stored row, so a delete replaces whatever change
            // type the row held before.
            await connection.InsertOrReplaceAsync(openSyncDataObject);
        }

        public async Task MarkDataObjectAsRecentlyUsed(ObjectTypeName objectTypeName, GUID gguid)
        {
            // Tag as recently used
            await SaveLastUsedTimeStamp(gguid, objectTypeName);
        }

        /// <summary>
        /// A null filter still applies the interval and the team filter.
        /// </summary>
        public async Task<DataObjectList> GetDataObjectsByInterval(ObjectTypeName objectTypeName, DateTime intervalStartTime, DateTime intervalEndTime, string orderByField, TeamFilter teamFilter, IQueryFilter filter = null)
        {
            // get data from the offline database: records of the type within the interval that
            // pass the filter and the team filter
            return await GetDataObjectListAsync(objectTypeName, filter, teamFilter, intervalStartTime, intervalEndTime);
        }


		/// <summary>
		/// A null query gives a null filter, ordering and team filter, so the team step returns the
		/// list unchanged. Ordering runs last, on the already reduced set.
		/// </summary>
		public async Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, Query query, string searchTerm, bool includeUncommittedRecords = false)
        {
            // A real search term reads the records through the search table; with no term every
            // record of the type is read.
            var dataObjects = await SearchDataObjectsAsync((string)objectTypeName, searchTerm);

            var filter = _queryModifierService.ProcessFilter(query?.Filter, objectTypeName);
            var ordering = _queryModifierService.ProcessOrdering(query?.OrderBy, new QueryColumns(), objectTypeName);

            dataObjects = await FilterDataObjectListByTeam(objectTypeName, dataObjects, query?.TeamFilter);
            // Unless uncommitted records are asked for, they are filtered out.
            dataObjects = FilterDataObjects(dataObjects, filter, includeUncommittedRecords);

            return new DataObjectList(OrderDataObjects(dataObjects, ordering));
        }       

        /// <summary>
        /// The arguments are reordered here: entriesPerPage goes before page, matching the
        /// signature of the overload being called.
        /// </summary>
        public async Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, Query query, string searchTerm, int page, int entriesPerPage, bool includeUncommittedRecords = false)
        {
            return await GetDataObjectList(objectTypeName, query, searchTerm, includeUncommittedRecords, entriesPerPage, page);
        }

        public async Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, int page, int entriesPerPage)
        {
            return await GetDataObjects(objectTypeName, entriesPerPage, page);
        }

        /// <summary>
        /// The guids select which recently used records of the type are returned.
        /// </summary>
        public async Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, IEnumerable<GUID> recordGuids)
        {
            return await GetRecentlyUsedObjects(objectTypeName, recordGuids);
        }

        /// <summary>
        /// Products are read through the general search with the query, page size and page passed
        /// on.
        /// </summary>
        public async Task<IDataObjectList> GetAvailableProducts(string searchTerm, Query query, int page, int entriesPerPage)
        {
            return await Search(searchTerm, query, entriesPerPage, page);
        }

        /// <summary>
        /// For example, Opportunity yields [OpportunityPosition] and Contact yields an empty array.
        /// The result is never null.
        /// </summary>
        public IReadOnlyCollection<ObjectTypeName> GetDependentTypes(ObjectTypeName parentObjectTypeName)
        {
            return _dependentTypesMap.TryGetValue(parentObjectTypeName, out var types) ?
                types :
                Array.Empty<ObjectTypeName>();
        }

        public async Task<IDataObjectList> GetDependentDataObjects(ObjectTypeName parentObjectTypeName, GUID parentGuid, ObjectTypeName dependentDataObjectTypeName, CancellationToken? cancellationToken = null)
        {
            // The helper takes the parent guid first, then the dependent type, then the parent
            // type.
            return await GetChildrenAsync(parentGuid, dependentDataObjectTypeName, parentObjectTypeName);
        }

        public async Task SaveDependentDataObjects(ObjectTypeName parentObjectTypeName, GUID parentGuid, string parentETag, ObjectTypeName dependentDataObjectTypeName, IDataObjectList dependentObjects)
        {
            // Each dependent is stored as an offline change under the parent record (its parent
            // reference is read from its own fields); one the store does not hold yet is created.
            foreach (var dependentObject in dependentObjects.Objects)
            {
                // A null GGUID skips the lookup and goes straight to creation. A dependent whose
                // GGUID is set but not stored yet is created under that same GGUID rather than a
                // new one.
                if (dependentObject.GGUID != null && await GetOpenSyncDataObject(dependentObject.GGUID, dependentObject.ObjectTypeName) != null)
                {
                    await UpdateDataObject(dependentObject, _dataObjectDeltaContractResolver);
                }
                else
                {
                    await CreateDataObjectWithGuid(dependentObject, dependentObject.GGUID ?? GUID.Generate(), _dataObjectContractResolver);
                }
            }
        }

        public async Task<IDataObjectList> GetRecentlyUsedDataObjectList(ObjectTypeName objectTypeName, Query query, int? limit, CancellationToken? cancellationToken)
        {
            var connection = await GetConnectionAsync();
            // The type is converted once to the string form held in the stored column, so the
            // query compares plain strings.
            var objectTypeNameString = objectTypeName.ToString();
            // The database query selects only the type and rows that have a last-used time.
            // Sorting and the limit are applied in memory afterwards.
            var usedDataObjects = await connection.QueryAsync<OpenSyncDataObject>(
                dataObject => dataObject.ObjectTypeName == objectTypeNameString && dataObject.LastUsed != null);

            // Most recently used first; a null limit leaves the recently used list unbounded.
            IEnumerable<OpenSyncDataObject> recentDataObjects = usedDataObjects.OrderByDescending(dataObject => dataObject.LastUsed);
            if (limit.HasValue)
            {
                recentDataObjects = recentDataObjects.Take(limit.Value);
            }

            var dataObjects = _dataObjectUtil.CreateDataObjectList(recentDataObjects).Objects;
            // The filter runs after the limit, so fewer rows than the limit may come back. For
            // example, with limit 10 and 3 of the top ten failing the filter, 7 are returned.
            // Uncommitted records are always excluded here.
            return new DataObjectList(FilterDataObjects(dataObjects, _queryModifierService.ProcessFilter(query?.Filter, objectTypeName), false));
        }

        public async Task<DataObjectFileInfoList> GetFileInfoList(ObjectTypeName objectTypeName, GUID gguid)
        {
            return await GetOpenSyncFileInfoList(objectTypeName, gguid);
        }

        public async Task StoreFileInfoForPendingUpload(ObjectTypeName objectTypeName, GUID gguid, string fileId, string extension)
        {
            await PlaceFileInPendingUploadsList(gguid, objectTypeName, fileId, extension);
        }

        /// <summary>
        /// Defaults to the first page with 100 entries per page.
        /// </summary>
        public async Task<DataObjectList> GetDossier(ObjectTypeName objectTypeName, GUID gguid, IEnumerable<ObjectTypeName> selectedObjectTypeNames, string searchTerm = null, IEnumerable<IQueryOrdering> orderBy = null, int page = 1, int entriesPerPage = 100)
        {
            return await GetDossierListAsync(objectTypeName, gguid, searchTerm, orderBy, page, entriesPerPage, selectedObjectTypeNames);
        }

        public async Task<IDataObjectList> GetLinkedDataObjects(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, Query query, bool includeUncommittedRecords = false, bool needsLinkAttributes = false)
        {
            return await GetLinkedDataObjectsAsync(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescriptions, query, includeUncommittedRecords, needsLinkAttributes);
        }

        public async Task<IDataObjectList> GetLinkedDataObjects(ObjectTypeName sourceObjectTypeName, IReadOnlyCollection<GUID> sourceGuids, ObjectTypeName targetObjectTypeName, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, Query query, bool includeUncommittedRecords = false)
        {
            // This overload swaps the types when forwarding: the target type goes first and the
            // source type third, alongside the list of source guids.
            return await GetLinkedDataObjectsAsync(targetObjectTypeName, sourceGuids, sourceObjectTypeName, linkQueryDescriptions, query, includeUncommittedRecords);
        }

        /// <summary>
        /// Links are resolved against the single source record. The two flags pass through so the
        /// common helper decides on uncommitted rows and link attributes.
        /// </summary>
        private async Task<IEnumerable<IDataObject>> ExecuteGetLinkedDataObjectsQueryAsync(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, IList<LinkResultObject> links, 
            Query query, bool includeUncommittedRecords, bool needsLinkAttributes)
        {
            return await GetLinkedDataObjectListCommonAsync(links, sourceGuid, sourceObjectTypeName, query, includeUncommittedRecords, needsLinkAttributes);
        }

        /// <summary>
        /// Assumes every element shares the first element's object type, since that type alone
        /// picks the filter, ordering and team rules.
        /// </summary>
        private async Task<IReadOnlyList<LinkedDataObject>> FilterLinkedDataObjectsAsync(IReadOnlyList<LinkedDataObject> linkedDataObjectList, Query query, bool includeUncommittedRecords)
        {
            // An empty list returns at once, which also keeps the code below from indexing element
            // 0 to pick the object type for the filters.
            if (linkedDataObjectList.Count <= 0)
            {
                return linkedDataObjectList;
            }

            var objectTypeName = linkedDataObjectList[0].DataObject.ObjectTypeName;
            var filter = _queryModifierService.ProcessFilter(query?.Filter, objectTypeName);
            var ordering = _queryModifierService.ProcessOrdering(query?.OrderBy, new QueryColumns(), objectTypeName);

            // Materialized so the team step and the selection at 302 enumerate the filtered list
            // only once.
            var filteredLinkedDataObjects = FilterDataObjects(linkedDataObjectList, filter, includeUncommittedRecords).ToList();
            // Membership in this set is decided by the data objects' own equality, so linked
            // entries survive only if their data object is returned by the team filter.
            var teamDataObjects = new HashSet<IDataObject>(await FilterDataObjectListByTeam(objectTypeName, filteredLinkedDataObjects.Select(x => x.DataObject), query?.TeamFilter));

            // Filter and team checks keep the order of the input; the final ordering is applied
            // only to the survivors.
            return OrderDataObjects(filteredLinkedDataObjects.Where(x => teamDataObjects.Contains(x.DataObject)), ordering).ToList();
        }

        /// <summary>
        /// Copies the source record's fields onto the result so a custom query can refer to them.
        /// It returns silently if either object is null.
        /// </summary>
        private void ExtendDataObjectWithSourceFields(IDataObject dataObject, IDataObject sourceDataObject)
        {
            if (dataObject == null || sourceDataObject == null)
            {
                return;
            }

            // The marker field records the source record's type as a string next to the copied
            // fields.
            dataObject.SetField((FieldName)"SOURCE_OBJECT_TYPE_FOR_CUSTOM_QUERY", (string) sourceDataObject.ObjectTypeName);

            foreach (var field in sourceDataObject.Fields)
            {
                // Each source field is stored under the source type prefix and a dot. For example,
                // a source field NAME becomes "<SourceTypeName>.NAME", and its value is copied as
                // is.
                dataObject.SetField((FieldName)string.Format("{0}.{1}", ObjectTypeName.SourceTypeName, field.Key), field.Value);
            }
        }

        private void ExtendDataObjectWithLinkFields(LinkedDataObject linkedDataObject)
        {
            var linkResultObject = linkedDataObject.LinkResult;
            // Hands the link's source and target types, attribute, both directions and both roles
            // to the link handler, which writes them onto the linked data object.
            _backendLinkHandler.SetLinkQueryResultParameters(linkedDataObject.DataObject, linkResultObject.Source.ObjectTypeName, linkResultObject.Target.ObjectTypeName, linkResultObject.Attribute, linkResultObject.Direction, linkResultObject.TableDirection, linkResultObject.Source.Role, linkResultObject.Target.Role);
        }

        #endregion

        #region Handler for synchronization data

        private async Task<bool> IsTimeFrameSynchronized(DateTime intervalStartTime, DateTime intervalEndTime)
        {
            // The interval counts as synchronized only when it lies within the window the last
            // sync covered.
            return await IsRecentSyncAsync(intervalStartTime, intervalEndTime);
        }

        #endregion

        /// <summary>
        /// Null, empty, whitespace, "%" and "*" all mean "match everything" and give false. Any
        /// other text, such as "abc", gives true.
        /// </summary>
        private static bool IsFilteringSearchTerm(string searchTerm)
        {
            return !string.IsNullOrWhiteSpace(searchTerm) && searchTerm != "%" && searchTerm != "*";
        }

        /// <summary>
        /// With no team filter the input enumerable is returned as it is, without being
        /// materialized. Otherwise the evaluated result is copied into a list.
        /// </summary>
        private async Task<IEnumerable<IDataObject>> FilterDataObjectListByTeam(ObjectTypeName objectTypeName, IEnumerable<IDataObject> dataObjectList, TeamFilter teamFilter)
        {
            if (teamFilter == null)
            {
                return dataObjectList;
            }

            return (await GetFilteredDataObjects(objectTypeName, teamFilter, dataObjectList)).ToList();
        }
    }
}
