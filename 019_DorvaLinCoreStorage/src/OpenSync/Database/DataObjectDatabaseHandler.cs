using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using Newtonsoft.Json.Serialization;
using LorleRix.Backend;
using LorleRix.Backend.Services.Linking;
using LorleRix.Backend.Services.Querying.Modifiers;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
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

        private readonly IQueryModifierService _queryModifierService;
        private readonly ISession _session;
        private readonly LorleRix.Backend.Server.Feature.IServerFeatureSet _serverFeatureSet;
        private readonly IObjectTypeDefinitionRepository _definitionRepository;
        private readonly IBackendLinkHandler _backendLinkHandler;
        private readonly ISyncDatabaseHandler _syncDatabaseHandler;
        private readonly ILinkDatabaseHandler _linkDatabaseHandler;
        private readonly ILocalCalculators _localCalculators;
        private readonly OfflineDataObjectUtil _dataObjectUtil;
        private readonly IContractResolver _dataObjectDeltaContractResolver;
        private readonly IContractResolver _dataObjectContractResolver;
        private readonly IContractResolver _dataObjectContentContractResolver;
        private ITeamFilterEvaluatorFactory _teamFilterEvaluatorFactory;
        private static readonly IReadOnlyList<IQueryOrdering> DossierDefaultOrdering;

        #endregion
        #region Properties

        /// <summary>
        /// Resolved lazily from the container on first use and then cached in the field.
        /// </summary>
        private ITeamFilterEvaluatorFactory TeamFilterEvaluatorFactory => _teamFilterEvaluatorFactory ?? (_teamFilterEvaluatorFactory = IOC.Resolve<ITeamFilterEvaluatorFactory>());

        private readonly Dictionary<ObjectTypeName, ObjectTypeName[]> _dependentTypesMap = new Dictionary<ObjectTypeName, ObjectTypeName[]>();

        #endregion
        #region Constructors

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
			 
            _dataObjectDeltaContractResolver = new SavingDataObjectForSyncContractResolver();
            _dataObjectContractResolver = new CreateDataObjectForSyncContractResolver();
            _dataObjectContentContractResolver = new DataObjectContentContractResolver();

            // Parent-to-dependent type map consulted by GetDependentTypes; types absent from it
            // have no dependents.
            _dependentTypesMap[ObjectTypeNames.Opportunity] = new[] { ObjectTypeNames.OpportunityPosition };
        }

        #endregion
        #region Interface implementations of IDataObjectDatabaseHandler

        public async Task<DataObjectTag> CreateDataObject(IDataObject dataObject)
        {
            // do not create with an own global unique id
            var queryTask = new QueryTask(new QueryTaskType.CreateObjects());
            var item = new QueryTaskItem(dataObject.ObjectTypeName);
            var createQueryTask = new CreateQueryTask(queryTask);
            createQueryTask.Items.Add(item);

            // log the query task transaction
            await AddToQueryTaskTransactionLog(queryTask, dataObject);

            await _queryModifierService.ModifyCreateQueryTaskAsync(createQueryTask, dataObject);

            // generate the data set
            var newDataSet = createQueryTask.CreateNewDataSet();
            
            // store the new instance
            var tag = await _dataObjectUtil.CreateDataObject(newDataSet, _dataObjectContractResolver);

            return tag;
        }

        /// <summary>
        /// Unlike CreateDataObject, the record is stored under the caller's GUID, while the task is
        /// still logged and modified as a plain create.
        /// </summary>
        public async Task StoreCreatedDataObject(IDataObject dataObject, GUID gguid)
        {
            // do not create with an own global unique id
            var queryTask = new QueryTask(new QueryTaskType.CreateObjects());
            var item = new QueryTaskItem(dataObject.ObjectTypeName);
            var createQueryTask = new CreateQueryTask(queryTask);
            createQueryTask.Items.Add(item);

            // log the query task transaction
            await AddToQueryTaskTransactionLog(queryTask, dataObject);

            await _queryModifierService.ModifyCreateQueryTaskAsync(createQueryTask, dataObject);

            // generate the data set
            var newDataSet = createQueryTask.CreateNewDataSet();

            // store the new instance
            await _dataObjectUtil.CreateDataObjectWithGuid(newDataSet, gguid, _dataObjectContractResolver);
        }

        private async Task<DataObjectTag> CreateDataObjectWithGuid(IDataObject dataObject, GUID gguid, IContractResolver contractResolver)
        {
            // adopt new global unique id for data creation
            var queryTask = new QueryTask(new QueryTaskType.CreateWithGuidObjects());
            var item = new QueryTaskItem(dataObject.ObjectTypeName);
            var createQueryTask = new CreateWithGuidQueryTask(queryTask);
            createQueryTask.Items.Add(item);

            // log the query task transaction
            await AddToQueryTaskTransactionLog(queryTask, dataObject);

            await _queryModifierService.ModifyCreateWithGuidQueryTaskAsync(createQueryTask, dataObject);

            // generate the data set
            var newDataSet = createQueryTask.CreateNewDataSet();

            // store the new instance
            var tag = await _dataObjectUtil.CreateDataObjectWithGuid(newDataSet, gguid, contractResolver);

            return tag;
        }

        public async Task<DataObject> GetDataObject(GUID gguid, ObjectTypeName objectTypeName, bool tagAsRecentlyUsed = false)
        {
            var queryTask = new QueryTask(new QueryTaskType.ReadObjectsExtended());
            var item = new QueryTaskItem(objectTypeName)
            {
                TeamFilter = TeamFilters.NoTeamFilter,
            };
            var readQueryTask = new ReadQueryTask(queryTask);
            readQueryTask.Items.Add(item);

            var queryPayloadAspect = _definitionRepository.GetQueryPayloadAspectFromObjectTypeName(objectTypeName);
            readQueryTask.Selectors.Add(new SelectorItem(queryPayloadAspect.Name, queryPayloadAspect.ComplexSelector() ?? GetReadSelector(queryPayloadAspect.Name, objectTypeName), queryPayloadAspect.Selector));

            // log the query task transaction
            await AddToQueryTaskTransactionLog(queryTask);


            var query = new Query(_serverFeatureSet.CreateBackendFeatureQuery());
            query.QueryExpression.Condition = new ConditionName(ConditionNames.ValueToAttributeCondition, new Description(new ExpressionParameterItem(FieldName.GUID, new QueryParamType.String(gguid, ParameterNullBehavior.AsNullValue)), new ComparisonOperatorItem(ComparisonOperator.Equal)));
            

            var queryModification = new QueryModification(query);
            await _queryModifierService.ModifyReadQueryTaskAsync(readQueryTask, queryModification);

            var dataSet = await _dataObjectUtil.ReadDataObject(gguid, readQueryTask, query, _dataObjectContractResolver);
            if (dataSet == null)
            {
                return null;
            }
			 
            var dataObject = _dataObjectUtil.GetDataObject(dataSet, objectTypeName);
            return dataObject;
        }

        public async Task UpdateDataObject(IDataObject dataObject)
        {
            // Regular updates serialize only the delta; StoreUpdatedDataObject uses the full
            // create resolver instead.
            await UpdateDataObject(dataObject, _dataObjectDeltaContractResolver); 
        }

        public async Task StoreUpdatedDataObject(IDataObject dataObject)
        {
            await UpdateDataObject(dataObject, _dataObjectContractResolver);
        }

        private async Task UpdateDataObject(IDataObject dataObject, IContractResolver changeDeltaContractResolver)
        {
            var queryTask = new QueryTask(new QueryTaskType.ModifyObjects());
            var item = new QueryTaskItem(dataObject.ObjectTypeName);
            var updateQueryTask = new UpdateQueryTask(queryTask);
            updateQueryTask.Items.Add(item);

            // log the query task transaction
            await AddToQueryTaskTransactionLog(queryTask, dataObject);

            await _queryModifierService.ModifyUpdateQueryTaskAsync(updateQueryTask, dataObject);

            // generate the data set
            var dataSet = updateQueryTask.CreateDataSetForChange();

            // store the updated instance
            await _dataObjectUtil.UpdateDataObject(dataSet, changeDeltaContractResolver);
        }

        public async Task DeleteDataObject(IDataObject dataObject)
        {
            var queryTask = new QueryTask(new QueryTaskType.DeleteObjects());
            var item = new QueryTaskItem(dataObject.ObjectTypeName);
            var deleteQueryTask = new DeleteQueryTask(queryTask);
            deleteQueryTask.Items.Add(item);

            // log the query task transaction
            await AddToQueryTaskTransactionLog(queryTask, dataObject);

            await _queryModifierService.ModifyDeleteQueryTaskAsync(deleteQueryTask, dataObject);

            // generate the data set
            var dataSet = deleteQueryTask.CreateDataSetForDelete();

            // delete the instance
            await _dataObjectUtil.DeleteDataObject(dataSet, _dataObjectDeltaContractResolver);
        }

        public async Task MarkDataObjectAsRecentlyUsed(ObjectTypeName objectTypeName, GUID gguid)
        {
            var queryTask = new QueryTask(new QueryTaskType.ReadRecentObjects());
            var item = new QueryTaskItem(objectTypeName);
            var readQueryTask = new ReadQueryTask(queryTask);
            readQueryTask.Items.Add(item);

            // log the query task transaction
            await AddToQueryTaskTransactionLog(queryTask);


            var query = new Query(_serverFeatureSet.CreateBackendFeatureQuery());
            query.QueryExpression.Condition = new ConditionName(ConditionNames.ValueToAttributeCondition, new Description(new ExpressionParameterItem(FieldName.GUID, new QueryParamType.String(gguid, ParameterNullBehavior.AsNullValue)), new ComparisonOperatorItem(ComparisonOperator.Equal)));

            await _queryModifierService.ModifyReadQueryTaskAsync(readQueryTask, new QueryModification(query));

            // Tag as recently used
            await _dataObjectUtil.StoreRecentDataObjectRelation(gguid, readQueryTask);
        }

        public async Task<DataObjectList> GetDataObjectsByInterval(ObjectTypeName objectTypeName, DateTime intervalStartTime, DateTime intervalEndTime, string orderByField, TeamFilter teamFilter, IQueryFilter filter = null)
        {
            var dataObjectList = new DataObjectList();

            // When the requested range is not fully synced locally, both the previous and the new
            // environment are queried and their results appended, previous first, without
            // de-duplication.
            if (await IsTimeFrameSynchronized(intervalStartTime, intervalEndTime))
            {
                // get data from the offline database
                var queryTask = new QueryTask(new QueryTaskType.ReadScheduledObjects());
                var item = new QueryTaskItem(objectTypeName)
                {
                    TeamFilter = TeamFilters.NoTeamFilter
                };
                var readQueryTask = new ReadQueryTask(queryTask);
                readQueryTask.Items.Add(item);

                var queryPayloadAspect = _definitionRepository.GetQueryPayloadAspectFromObjectTypeName(objectTypeName);
                readQueryTask.Selectors.Add(new SelectorItem(queryPayloadAspect.Name, queryPayloadAspect.ComplexSelector() ?? GetReadSelector(queryPayloadAspect.Name, objectTypeName), queryPayloadAspect.Selector));


                var query = new Query(_serverFeatureSet.CreateBackendFeatureQuery());
                query.QueryExpression.Condition = BaseDataObjectDatabaseHandler.CreateScheduledQueryCondition(intervalStartTime, intervalEndTime, teamFilter);

                // Set order by field if given
                if (orderByField.IsNullOrWhiteSpace()) { 
                    orderByField = DataObject.Constants.ScheduledDateFieldName;
                }
                query.QueryExpression.OrderingList.Add(new QueryOrdering(SortOrder.Ascending, orderByField));

                // In this method the log entry is written after the modifiers run, unlike the
                // other reads.
                await _queryModifierService.ModifyReadQueryTaskAsync(readQueryTask, new QueryModification(query));
                // log the query task transaction
                await AddToQueryTaskTransactionLog(queryTask);

                var offlineDataSet = await _dataObjectUtil.ReadDataObject(readQueryTask, query);
                if (offlineDataSet != null)
                {
                    dataObjectList.AddRange(_dataObjectUtil.GetDataObjectList(offlineDataSet, objectTypeName));
                }
            }
            else
            {   
                // get data from the previous database
                var previousDatabaseHandler = SessionContext.Resolve<IDataObjectDatabaseHandler>(_session.Environment.PreviousEnvironment);
                // The optional filter is not forwarded; it is applied once to the combined list at
                // the end.
                var previousDataObjects = await previousDatabaseHandler.GetDataObjectsByInterval(objectTypeName, intervalStartTime, intervalEndTime, orderByField, teamFilter);

                // get data from the new database
                var newDatabaseHandler = SessionContext.Resolve<IDataObjectDatabaseHandler>(_session.Environment.NewEnvironment);
                var newDataObjects = await newDatabaseHandler.GetDataObjectsByInterval(objectTypeName, intervalStartTime, intervalEndTime, orderByField, teamFilter);

                dataObjectList.AddRange(previousDataObjects);
                dataObjectList.AddRange(newDataObjects);
            }
            // The filter runs in memory after the read, so paging or counts from the store do not
            // reflect it.
            if (filter != null)
            {
                return new DataObjectList(dataObjectList.Where(filter.Filter));
            }

            return dataObjectList;
        }


		public async Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, Query query, string searchTerm, bool includeUncommittedRecords = false)
        {
            var queryTask = new QueryTask(new QueryTaskType.ReadObjectsExtended());
            var item = new QueryTaskItem(objectTypeName)
            {
                TeamFilter = TeamFilters.NoTeamFilter,
            };
            var readQueryTask = new ReadQueryTask(queryTask);
            readQueryTask.Items.Add(item);

            var queryPayloadAspect = _definitionRepository.GetQueryPayloadAspectFromObjectTypeName(objectTypeName);
            readQueryTask.Selectors.Add(new SelectorItem(queryPayloadAspect.Name, queryPayloadAspect.ComplexSelector() ?? GetReadSelector(queryPayloadAspect.Name, objectTypeName), queryPayloadAspect.Selector));

            // log the query task transaction
            await AddToQueryTaskTransactionLog(queryTask);

            // Modifiers run before the search conditions are added, so they see the query without
            // the search term.
            await _queryModifierService.ModifyReadQueryTaskAsync(readQueryTask, new QueryModification(query));

	         // A real search term adds a case-insensitive LIKE on the search field and restricts
	         // results to active records; with no term, inactive records are returned too.
	         if (IsFilteringSearchTerm(searchTerm))
            {
                query.ApplyAdditionalCondition(
                    new ConditionName(ConditionNames.AttributeToValueCondition,
                        new Description(
                            new ExpressionParameterItem(DataObject.Constants.SearchField, new QueryParamType.String(searchTerm, ParameterNullBehavior.AsSpecialStringMatching)),
                            new FunctionName(
                                new FunctionItem(FunctionName.ToUpper)),
                            new ComparisonOperatorItem(ComparisonOperator.Like))
                    )
                );


                query.ApplyAdditionalCondition(
                    new ConditionName(ConditionNames.ValueToAttributeCondition,
                        new Description(
                            new ExpressionParameterItem(FieldName.OBJECTSTATUS, new QueryParamType.Integer((int)ObjectStatus.Active, ParameterNullBehavior.AsNullValue)),
                            new ComparisonOperatorItem(ComparisonOperator.Equal))
                    )
                );
            }

            var dataSet = await _dataObjectUtil.ReadDataObject(readQueryTask, query);
            
            if (dataSet == null)
            {
                return new DataObjectList();
            }

            var dataObjectList = _dataObjectUtil.GetDataObjectList(dataSet, objectTypeName);
            var dataObjectListCloned = dataObjectList;
            // With uncommitted records included, local unsynced changes are merged in; otherwise
            // records with hidden modification flags are filtered out.
            if (includeUncommittedRecords)
            {
                dataObjectListCloned = await IOC.Resolve<IUnsyncedDataObjectResolver>().IncludeUnsyncedRecords(objectTypeName, dataObjectListCloned);
            }
            else
            {
                dataObjectListCloned = await IOC.Resolve<IUnsyncedDataObjectResolver>().FilterHiddenModificationFlags(objectTypeName, dataObjectListCloned);
            }

            return dataObjectListCloned;
        }       

        public async Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, Query query, string searchTerm, int page, int entriesPerPage, bool includeUncommittedRecords = false)
        {
            var queryTask = new QueryTask(new QueryTaskType.ReadObjectsExtended());
            var item = new QueryTaskItem(objectTypeName)
            {
                TeamFilter = TeamFilters.NoTeamFilter,
            };
            var readQueryTask = new ReadQueryTask(queryTask);
            readQueryTask.Items.Add(item);

            var queryPayloadAspect = _definitionRepository.GetQueryPayloadAspectFromObjectTypeName(objectTypeName);
            readQueryTask.Selectors.Add(new SelectorItem(queryPayloadAspect.Name, queryPayloadAspect.ComplexSelector() ?? GetReadSelector(queryPayloadAspect.Name, objectTypeName), queryPayloadAspect.Selector));

            // log the query task transaction
            await AddToQueryTaskTransactionLog(queryTask);

            await _queryModifierService.ModifyReadQueryTaskAsync(readQueryTask, new QueryModification(query));
			
			if (IsFilteringSearchTerm(searchTerm))
            {
                query.ApplyAdditionalCondition(
                    new ConditionName(ConditionNames.AttributeToValueCondition,
                        new Description(
                            new ExpressionParameterItem(DataObject.Constants.SearchField, new QueryParamType.String(searchTerm, ParameterNullBehavior.AsSpecialStringMatching)),
                            new FunctionName(
                                new FunctionItem(FunctionName.ToUpper)),
                            new ComparisonOperatorItem(ComparisonOperator.Like))
                    )
                );

                query.ApplyAdditionalCondition(
                    new ConditionName(ConditionNames.ValueToAttributeCondition,
                        new Description(
                            new ExpressionParameterItem(FieldName.OBJECTSTATUS, new QueryParamType.Integer((int)ObjectStatus.Active, ParameterNullBehavior.AsNullValue)),
                            new ComparisonOperatorItem(ComparisonOperator.Equal))
                    )
                );
            }

            var dataSet = await _dataObjectUtil.ReadDataObject(readQueryTask, query, page, entriesPerPage);
            if (dataSet == null)
            {
                return new DataObjectList();
            }

            var dataObjectList = _dataObjectUtil.GetDataObjectList(dataSet, objectTypeName);

            var dataObjectListCloned = dataObjectList;
            if (includeUncommittedRecords)
            {
                dataObjectListCloned = await IOC.Resolve<IUnsyncedDataObjectResolver>().IncludeUnsyncedRecords(objectTypeName, dataObjectListCloned);
            }
            else
            {
                 dataObjectListCloned = await IOC.Resolve<IUnsyncedDataObjectResolver>().FilterHiddenModificationFlags(objectTypeName, dataObjectListCloned);
            }

            return dataObjectListCloned;
        }

        public async Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, int page, int entriesPerPage)
        {
            var queryTask = new QueryTask(new QueryTaskType.ReadObjectsExtended());
            var item = new QueryTaskItem(objectTypeName)
            {
                TeamFilter = TeamFilters.NoTeamFilter,
            };
            var readQueryTask = new ReadQueryTask(queryTask);
            readQueryTask.Items.Add(item);

            var queryPayloadAspect = _definitionRepository.GetQueryPayloadAspectFromObjectTypeName(objectTypeName);
            readQueryTask.Selectors.Add(new SelectorItem(queryPayloadAspect.Name, queryPayloadAspect.ComplexSelector() ?? GetReadSelector(queryPayloadAspect.Name, objectTypeName), queryPayloadAspect.Selector));


            var query = new Query(_serverFeatureSet.CreateBackendFeatureQuery())
            {
                QueryExpression =
                {
                    OrderingList = { new QueryOrdering(SortOrder.Ascending, FieldName.CreationDate) }
                }
            };


            // log the query task transaction
            await AddToQueryTaskTransactionLog(queryTask);

            await _queryModifierService.ModifyReadQueryTaskAsync(readQueryTask, new QueryModification(query));

            var dataSet = await _dataObjectUtil.ReadDataObject(readQueryTask, query, page, entriesPerPage);
            if (dataSet == null)
            {
                return new DataObjectList();
            }

            return _dataObjectUtil.GetDataObjectList(dataSet, objectTypeName);
        }

        public async Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, IEnumerable<GUID> recordGuids)
        {
            var queryTask = new QueryTask(new QueryTaskType.ReadObjectsExtended());
            var item = new QueryTaskItem(objectTypeName)
            {
                TeamFilter = TeamFilters.NoTeamFilter,
            };
            var readQueryTask = new ReadQueryTask(queryTask);
            readQueryTask.Items.Add(item);

            var queryPayloadAspect = _definitionRepository.GetQueryPayloadAspectFromObjectTypeName(objectTypeName);
            readQueryTask.Selectors.Add(new SelectorItem(queryPayloadAspect.Name, queryPayloadAspect.ComplexSelector() ?? GetReadSelector(queryPayloadAspect.Name, objectTypeName), queryPayloadAspect.Selector));


            var query = new Query(_serverFeatureSet.CreateBackendFeatureQuery())
            {
                QueryExpression =
                {
                    Condition = DataObject.Constants.DefaultCondition
                },
            };

            // Each GUID becomes one description, combined with NaturalOr; an empty GUID sequence
            // yields an empty description list.
            var parameters = recordGuids
                .Select(guid =>
                    new Description(new ExpressionParameterItem(FieldName.GUID,
                        new QueryParamType.String(guid, ParameterNullBehavior.AsSpecialStringMatching))))
                .ToArray();

            var description = new Description(parameters, new CombinationOperatorList(CombinationOperator.NaturalOr));
            
            query.DescriptionList.Add(description);

            // log the query task transaction
            await AddToQueryTaskTransactionLog(queryTask);

            await _queryModifierService.ModifyReadQueryTaskAsync(readQueryTask, new QueryModification(query));

            var dataSet = await _dataObjectUtil.ReadDataObject(readQueryTask, query);
            if (dataSet == null)
            {
                return new DataObjectList();
            }


            return _dataObjectUtil.GetDataObjectList(dataSet, objectTypeName);
        }

        public async Task<IDataObjectList> GetAvailableProducts(string searchTerm, Query query, int page, int entriesPerPage)
        {
            var queryTask = new QueryTask(new QueryTaskType.ReadObjectsExtended());
            var item = new QueryTaskItem(ObjectTypeNames.Article)
            {
                TeamFilter = TeamFilters.NoTeamFilter,
            };
            var readQueryTask = new ReadQueryTask(queryTask);
            readQueryTask.Items.Add(item);

            readQueryTask.Selectors.Add(new SelectorItem(nameof(PayloadAspects.ArticleMainAspect), _definitionRepository.GetSelectorFromPayloadAspect(PayloadAspects.ArticleMainAspect, ObjectTypeNames.Article), PayloadAspects.ArticleMainAspect.Selector));
            readQueryTask.Selectors.Add(new SelectorItem(nameof(PayloadAspects.ArticleSalesAspect), _definitionRepository.GetSelectorFromPayloadAspect(PayloadAspects.ArticleSalesAspect, ObjectTypeNames.Article), PayloadAspects.ArticleSalesAspect.Selector));
            readQueryTask.Selectors.Add(new SelectorItem(nameof(PayloadAspects.ArticleAvailabilityAspect), _definitionRepository.GetSelectorFromPayloadAspect(PayloadAspects.ArticleAvailabilityAspect, ObjectTypeNames.Article), PayloadAspects.ArticleAvailabilityAspect.Selector));


            // log the query task transaction
            await AddToQueryTaskTransactionLog(queryTask);

            await _queryModifierService.ModifyReadQueryTaskAsync(readQueryTask, new QueryModification(query));

            // Unlike the other list reads, the product search does not restrict results to active
            // records.
            if (IsFilteringSearchTerm(searchTerm))
            {
                query.ApplyAdditionalCondition(new ConditionName(ConditionNames.AttributeToValueCondition,
                    new Description(
                        new ExpressionParameterItem(DataObject.Constants.SearchField, new QueryParamType.String(searchTerm, ParameterNullBehavior.AsSpecialStringMatching)),
                        new FunctionName(
                            new FunctionItem(FunctionName.ToUpper)
                        ),
                        new ComparisonOperatorItem(ComparisonOperator.Like)))
                );
            }

            var dataSet = await _dataObjectUtil.ReadDataObject(readQueryTask, query, page, entriesPerPage);
            if (dataSet == null)
            {
                return new DataObjectList();
            }

            return _dataObjectUtil.GetDataObjectList(dataSet, ObjectTypeNames.Article);
        }

        /// <summary>
        /// Only Opportunity has dependent types (its positions); any other type returns an empty
        /// collection.
        /// </summary>
        public IReadOnlyCollection<ObjectTypeName> GetDependentTypes(ObjectTypeName parentObjectTypeName)
        {
            return _dependentTypesMap.TryGetValue(parentObjectTypeName, out var types) ?
                types :
                Array.Empty<ObjectTypeName>();
        }

        public async Task<IDataObjectList> GetDependentDataObjects(ObjectTypeName parentObjectTypeName, GUID parentGuid, ObjectTypeName dependentDataObjectTypeName, CancellationToken? cancellationToken = null)
        {
            var queryTask = new QueryTask(new QueryTaskType.ReadObjectsExtended());
            var item = new QueryTaskItem(dependentDataObjectTypeName) { TeamFilter = TeamFilters.NoTeamFilter };
            var readQueryTask = new ReadQueryTask(queryTask);
            readQueryTask.Items.Add(item);

            // for all dependent data objects:

            // add parameters to selector
            var selectorName = $"{nameof(PayloadAspects.DataObjectENOVIAGuidAspect)}+{nameof(PayloadAspects.DataObjectBasicAspect)}";
            var selector = $"{PayloadAspects.DataObjectENOVIAGuidAspect.Selector}+{PayloadAspects.DataObjectRelatedObjectsAspect.Selector}";
            var selectorItem = new SelectorItem(selectorName, selector, parameters: new KeyValuePair<string, string>(SelectorItem.ObjectGuidParameterKey, parentGuid));
            readQueryTask.Selectors.Add(selectorItem);

            // Opportunity positions need their own basic aspect selected in addition to the GUID
            // and related-objects selector.
            if (dependentDataObjectTypeName == ObjectTypeNames.OpportunityPosition)
            {
                // add parameters to selector
                var selectorName2 = $"{nameof(PayloadAspects.OpportunityPositionBasicAspect)}";
                var selector2 = $"{PayloadAspects.OpportunityPositionBasicAspect.Selector}";
                var selectorItem2 = new SelectorItem(selectorName2, selector2, parameters: new KeyValuePair<string, string>(SelectorItem.ObjectGuidParameterKey, parentGuid));
                readQueryTask.Selectors.Add(selectorItem2);
            }

            var query = new Query(_serverFeatureSet.CreateBackendFeatureQuery());
            query.QueryExpression.OrderingList.Add(new QueryOrdering(SortOrder.Ascending, nameof(PayloadAspects.DataObjectENOVIAGuidAspect) + "." + FieldName.GUID));

            // log the query task transaction
            await AddToQueryTaskTransactionLog(queryTask);

            // read from backend and source parameterized statement
            await _queryModifierService.ModifyReadQueryTaskAsync(readQueryTask, new QueryModification(query));

            // A second read task is built with the "sourceguid" parameter and handed to the
            // modifier service with the extra flag; its item list receives the first task's item,
            // not itemClone.
            var queryTaskClone = new QueryTask(new QueryTaskType.ReadObjectsExtended());
            var itemClone = new QueryTaskItem(dependentDataObjectTypeName) { TeamFilter = TeamFilters.NoTeamFilter };
            var readQueryTaskClone = new ReadQueryTask(queryTaskClone);
            readQueryTaskClone.Items.Add(item);

            // for all dependent data objects:

            // add parameters to selector
            var selectorItemClone = new SelectorItem(selectorName, selector, parameters: new KeyValuePair<string, string>("sourceguid", parentGuid));
            readQueryTaskClone.Selectors.Add(selectorItemClone);

            if (dependentDataObjectTypeName == ObjectTypeNames.OpportunityPosition)
            {
                // add parameters to selector
                var selectorName2 = $"{nameof(PayloadAspects.OpportunityPositionBasicAspect)}+{nameof(PayloadAspects.DataObjectENOVIAGuidAspect)}";
                var selector2 = $"{PayloadAspects.OpportunityPositionBasicAspect.Selector}+{PayloadAspects.DataObjectENOVIAGuidAspect.Selector}";
                var selectorItem2 = new SelectorItem(selectorName2, selector2, parameters: new KeyValuePair<string, string>("sourceguid", parentGuid));
                readQueryTaskClone.Selectors.Add(selectorItem2);
            }

            var queryClone = new Query(_serverFeatureSet.CreateBackendFeatureQuery());
            queryClone.QueryExpression.OrderingList.Add(new QueryOrdering(SortOrder.Ascending, nameof(PayloadAspects.DataObjectENOVIAGuidAspect) + "." + FieldName.GUID));

            var queryModification = new QueryModification(queryClone);
            // Only the cloned query is modified here; both the first and the cloned query are
            // passed to the read below.
            await _queryModifierService.ModifyReadQueryTaskAsync(readQueryTaskClone, queryModification, true);

            // The literal 1 is handed through unchanged to the util's read together with the
            // parent object type.
            var dataObjectList = await _dataObjectUtil.ReadDataObject(readQueryTask, query, queryClone, 1, parentObjectTypeName);

            return dataObjectList;
        }

        public async Task SaveDependentDataObjects(ObjectTypeName parentObjectTypeName, GUID parentGuid, string parentETag, ObjectTypeName dependentDataObjectTypeName, IDataObjectList dependentObjects)
        {
            var queryTask = new QueryTask(new QueryTaskType.ModifyObjects());
            var item = new QueryTaskItem(dependentDataObjectTypeName);
            var modifyQueryTask = new UpdateQueryTask(queryTask);
            modifyQueryTask.Items.Add(item);

            // log the query task transaction
            await AddToQueryTaskTransactionLog(queryTask, parentObjectTypeName);

            // The parent's GUID and ETag go to the modifiers, and the change is stored under the
            // parent record.
            await _queryModifierService.ModifyUpdateQueryTaskAsync(modifyQueryTask, parentObjectTypeName, parentGuid, parentETag, dependentObjects);

            // generate the data set
            var dataSet = modifyQueryTask.CreateDataSetForChange();

            // store the updated instance
            await _dataObjectUtil.UpdateDataObject(parentObjectTypeName, parentGuid, dataSet, _dataObjectDeltaContractResolver);
        }

        public async Task<IDataObjectList> GetRecentlyUsedDataObjectList(ObjectTypeName objectTypeName, Query query, int? limit, CancellationToken? cancellationToken)
        {
            var queryTask = new QueryTask(new QueryTaskType.ReadRecentObjects());
            var item = new QueryTaskItem(objectTypeName);
            var readQueryTask = new ReadQueryTask(queryTask);
            readQueryTask.Items.Add(item);

            // A null limit leaves the recently used list unbounded.
            queryTask.RequestLimitCount = limit;

            // log the query task transaction
            await AddToQueryTaskTransactionLog(queryTask);

            await _queryModifierService.ModifyReadQueryTaskAsync(readQueryTask, new QueryModification(query));

            var dataSet = await _dataObjectUtil.ReadDataObject(readQueryTask, query);
            if (dataSet == null)
            {
                return new DataObjectList();
            }

            return _dataObjectUtil.GetDataObjectList(dataSet, objectTypeName);
        }

        public async Task<DataObjectFileInfoList> GetFileInfoList(ObjectTypeName objectTypeName, GUID gguid)
        {
            var queryTask = new QueryTask(new QueryTaskType.ReadObjectsExtended());
            var item = new QueryTaskItem(objectTypeName)
            {
                TeamFilter = TeamFilters.NoTeamFilter,
            };
            var readQueryTask = new ReadQueryTask(queryTask);
            readQueryTask.Items.Add(item);
            
            // log the query task transaction
            await AddToQueryTaskTransactionLog(queryTask);


            var query = new Query(_serverFeatureSet.CreateBackendFeatureQuery());
            query.QueryExpression.Condition = new ConditionName(ConditionNames.ValueToAttributeCondition, new Description(new ExpressionParameterItem(FieldName.GUID, new QueryParamType.String(gguid, ParameterNullBehavior.AsNullValue)), new ComparisonOperatorItem(ComparisonOperator.Equal)));

            var queryModification = new QueryModification(query);
            await _queryModifierService.ModifyReadQueryTaskAsync(readQueryTask, queryModification);

            return await _dataObjectUtil.ReadAssociatedFiles(readQueryTask, query);
        }

        public async Task StoreFileInfoForPendingUpload(ObjectTypeName objectTypeName, GUID gguid, string fileId, string extension)
        {
            var queryTask = new QueryTask(new QueryTaskType.ReadObjectsExtended());
            var item = new QueryTaskItem(objectTypeName)
            {
                TeamFilter = TeamFilters.NoTeamFilter,
            };

            var readQueryTask = new ReadQueryTask(queryTask);
            readQueryTask.Items.Add(item);

            // log the query task transaction
            await AddToQueryTaskTransactionLog(queryTask);

            var query = new Query(_serverFeatureSet.CreateBackendFeatureQuery());
            query.QueryExpression.Condition = new ConditionName(ConditionNames.ValueToAttributeCondition, new Description(new ExpressionParameterItem(FieldName.GUID, new QueryParamType.String(gguid, ParameterNullBehavior.AsNullValue)), new ComparisonOperatorItem(ComparisonOperator.Equal)));

            var queryModification = new QueryModification(query);
            await _queryModifierService.ModifyReadQueryTaskAsync(readQueryTask, queryModification);

            await _dataObjectUtil.StorePendingUploadFileInfo(gguid, fileId, extension, readQueryTask);
        }

        /// <summary>
        /// Loads the dossier root for the record, then reads it in one paged query together with
        /// the selected related object types.
        /// </summary>
        public async Task<DataObjectList> GetDossier(ObjectTypeName objectTypeName, GUID gguid, IEnumerable<ObjectTypeName> selectedObjectTypeNames, string searchTerm = null, IEnumerable<IQueryOrdering> orderBy = null, int page = 1, int entriesPerPage = 100)
        {
            var dossierPayloadAspect = _definitionRepository.GetDossierPayloadAspectFromObjectTypeName(objectTypeName);

            var dossierQueryTask = new QueryTask(new QueryTaskType.ReadOneRelation());
            var dossierItem = new QueryTaskItem(dossierPayloadAspect.Name);
            var dossierReadQueryTask = new ReadQueryTask(dossierQueryTask);
            dossierReadQueryTask.Items.Add(dossierItem);

            dossierReadQueryTask.Selectors.Add(new SelectorItem(nameof(PayloadAspects.DataObjectENOVIAGuidAspect), dossierPayloadAspect.Selector, parameters: new KeyValuePair<string, string>(SelectorItem.ObjectGuidParameterKey, gguid)));

            await AddToQueryTaskTransactionLog(dossierQueryTask);

            var dossierQuery = new Query(_serverFeatureSet.CreateBackendFeatureQuery())
            {
                QueryExpression =
                {
                    OrderingList = { new QueryOrdering(SortOrder.Ascending, nameof(PayloadAspects.DataObjectENOVIAGuidAspect) + "." + FieldName.GUID) }
                }
            };

            await _queryModifierService.ModifyReadQueryTaskAsync(dossierReadQueryTask, new QueryModification(dossierQuery));

            // The dossier root is read with a page argument of 1 only to check it exists; an empty
            // result returns an empty list.
            var dossierDataSet = await _dataObjectUtil.ReadDataObject(dossierReadQueryTask, dossierQuery, 1);
            if (dossierDataSet == null)
            {
                return new DataObjectList();
            }

            var dossierDataObject = _dataObjectUtil.GetDataObjectList(dossierDataSet, objectTypeName).FirstOrDefault();
            if (dossierDataObject == null)
            {
                return new DataObjectList();
            }

            // =====================================
            // 2. query all specific objects per type to load information about every linked object
            var readQueryTasksPerObjectType = new Dictionary<ObjectTypeName, ReadQueryTask>();
            var queriesPerObjectType = new Dictionary<ObjectTypeName, Query>();
            foreach (var objectType in selectedObjectTypeNames)
            {
                // The dossier's own type is skipped so it is not queried twice; it is already part
                // of the combined task.
                if (objectType == objectTypeName) { continue; }

                var queryTaskPerObjectType = new QueryTask(new QueryTaskType.ReadObjectsExtended());
                var itemPerObjectType = new QueryTaskItem(objectType)
                {
                    TeamFilter = TeamFilters.NoTeamFilter,
                };

                var readQueryTaskPerObjectType = new ReadQueryTask(queryTaskPerObjectType);
                readQueryTaskPerObjectType.Items.Add(itemPerObjectType);

                var queryPayloadAspectPerObjectType = _definitionRepository.GetBasicPayloadAspectFromObjectTypeName(objectType);
                readQueryTaskPerObjectType.Selectors.Add(new SelectorItem(queryPayloadAspectPerObjectType.Name, queryPayloadAspectPerObjectType.Selector));

                // log the query task transaction
                await AddToQueryTaskTransactionLog(queryTaskPerObjectType);

                var queryPerObjectType = new Query(_serverFeatureSet.CreateBackendFeatureQuery())
                {
                    QueryExpression =
                    {
                        OrderingList = { new QueryOrdering(SortOrder.Ascending, DataObject.Constants.DefaultOrderByField) }
                    }
                };

                await _queryModifierService.ModifyReadQueryTaskAsync(readQueryTaskPerObjectType, new QueryModification(queryPerObjectType));

                queriesPerObjectType.Add(objectType, queryPerObjectType);
                readQueryTasksPerObjectType.Add(objectType, readQueryTaskPerObjectType);
            }

            var allDataObjects = new List<IDataObject>();

            {
                // do a dossier query together with all specific queries of the object types defined in page.hierarchy
                var readQueryTaskWithoutDossier = new ReadQueryTask(new QueryTask(dossierReadQueryTask.QueryTask.Type));
                var queryWithoutDossier = new Query(_serverFeatureSet.CreateBackendFeatureQuery());

                // add the dossier query

                readQueryTaskWithoutDossier.Items.AddRange(dossierReadQueryTask.Items);
                readQueryTaskWithoutDossier.Selectors.AddRange(dossierReadQueryTask.Selectors);

                queryWithoutDossier.OrderingList.AddRange(dossierQuery.OrderingList);

                if (IsFilteringSearchTerm(searchTerm))
                {
                    queryWithoutDossier.ApplyAdditionalCondition(
                        new ConditionName(ConditionNames.AttributeToValueCondition,
                            new Description(
                                new ExpressionParameterItem(DataObject.Constants.SearchField, new QueryParamType.String(searchTerm, ParameterNullBehavior.AsSpecialStringMatching)),
                                new FunctionName(
                                    new FunctionItem(FunctionName.ToUpper)),
                                new ComparisonOperatorItem(ComparisonOperator.Like))
                        )
                    );

                    queryWithoutDossier.ApplyAdditionalCondition(
                        new ConditionName(ConditionNames.ValueToAttributeCondition,
                            new Description(
                                new ExpressionParameterItem(FieldName.OBJECTSTATUS, new QueryParamType.Integer((int)ObjectStatus.Active, ParameterNullBehavior.AsNullValue)),
                                new ComparisonOperatorItem(ComparisonOperator.Equal))
                        )
                    );
                }


                // add all object queries

                foreach (var objectType in selectedObjectTypeNames)
                {
                    if (objectType == objectTypeName) { continue; }

                    var queryPerObjectType = queriesPerObjectType[objectType];
                    var readQueryTaskPerObjectType = readQueryTasksPerObjectType[objectType];

                    // The shared search condition replaces an empty per-type condition, or is
                    // combined with an existing one; when there is no search term the per-type
                    // condition is left as is.
                    if (queryPerObjectType.QueryExpression.Condition.IsEmpty())
                    {
                        queryPerObjectType.QueryExpression.Condition = queryWithoutDossier.QueryExpression.Condition;
                    }
                    else if (!queryWithoutDossier.QueryExpression.Condition.IsEmpty())
                    {
                        queryPerObjectType.QueryExpression.Condition = new ConditionName(ConditionNames.QueryExpressionCondition, new Description(queryPerObjectType.QueryExpression.Condition, queryWithoutDossier.QueryExpression.Condition));
                    }

                    readQueryTaskWithoutDossier.Items.AddRange(readQueryTaskPerObjectType.Items);
                    readQueryTaskWithoutDossier.Selectors.AddRange(readQueryTaskPerObjectType.Selectors);

                    queryWithoutDossier.QueryExpression.OrderingList.AddRange(queryPerObjectType.QueryExpression.OrderingList);
                }

                // Ordering precedence: per-type orderings, then the dossier default ordering, then
                // the dossier GUID ordering, then the caller's orderBy.
                queryWithoutDossier.QueryExpression.OrderingList.AddRange(DossierDefaultOrdering);
                queryWithoutDossier.QueryExpression.OrderingList.AddRange(dossierQuery.QueryExpression.OrderingList);
                // The caller's orderBy defaults to null and is passed straight to AddRange.
                queryWithoutDossier.QueryExpression.OrderingList.AddRange(orderBy);

                var dataSetWithoutDossier = await _dataObjectUtil.ReadDataObject(readQueryTaskWithoutDossier, queryWithoutDossier, page, entriesPerPage);

                if (dataSetWithoutDossier == null)
                {
                    return new DataObjectList();
                }

                var dossierDataObjects = _dataObjectUtil.SeparateDataObjects(dataSetWithoutDossier).ToList();

                var dossierDataObjectRetrieved = dossierDataObjects.FirstOrDefault();

                // Related object lists are only attached when no search term was given, and they
                // are stored on the first returned record.
                if (dossierDataObjectRetrieved != null && searchTerm == null)
                {
                    // The related lists for all returned records are loaded concurrently and
                    // flattened into one list.
                    var dossierRelatedLinkedDataObjectLists = await Task.WhenAll(dossierDataObjects.Select(async (dataObject) =>
                    {
                        var dossierRelatedLinkedDataObjects = _dataObjectUtil.CreateDossierRelatedDataObjectLinks(dataObject);
                        return await _dataObjectUtil.GetRelatedDataObjectList(dataObject.ObjectTypeName, dataObject.GetKeyString(), dossierRelatedLinkedDataObjects);
                    }));

                    dossierDataObjectRetrieved.SetField(FieldName.DOSSIER_RELATED_OBJECTLIST, new DataObjectList(dossierRelatedLinkedDataObjectLists.SelectMany(x => x)));
                }

                allDataObjects.AddRange(dossierDataObjects);
            }

            return new DataObjectList(allDataObjects);
        }

        public async Task<IDataObjectList> GetLinkedDataObjects(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, Query query, bool includeUncommittedRecords = false, bool needsLinkAttributes = false)
        {
            var linkResultList = await _linkDatabaseHandler.GetLinkResultObjects(linkQueryDescriptions);

            var dataObjects = await ExecuteGetLinkedDataObjectsQueryAsync(sourceObjectTypeName, sourceGuid, linkResultList, query, includeUncommittedRecords, needsLinkAttributes);

            return new DataObjectList(dataObjects);
        }

        public async Task<IDataObjectList> GetLinkedDataObjects(ObjectTypeName sourceObjectTypeName, IReadOnlyCollection<GUID> sourceGuids, ObjectTypeName targetObjectTypeName, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, Query query, bool includeUncommittedRecords = false)
        {
            IEnumerable<IDataObject> linkedDataObjects = Array.Empty<IDataObject>();

            // Builds one batch per source GUID, each holding every link name rebound to that GUID;
            // each batch is then resolved and queried separately, and results are concatenated in
            // source order.
            var linkQueryDescriptionBySourceGuid = sourceGuids
                .Select(sourceGuid =>
                    linkQueryDescriptions
                        .Select(description => new LinkQueryDescription(description.LinkName, sourceGuid))
                        .ToList())
                .ToList();

            foreach (var batch in linkQueryDescriptionBySourceGuid)
            {
                var linkResultList = await _linkDatabaseHandler.GetLinkResultObjects(batch);

                // A null source GUID is passed, so the linked records are not extended with source
                // fields here.
                var dataObjects = await ExecuteGetLinkedDataObjectsQueryAsync(
                    sourceObjectTypeName,
                    null,
                    linkResultList,
                    query,
                    includeUncommittedRecords,
                    false);

                linkedDataObjects = linkedDataObjects.Concat(dataObjects);
            }

            return new DataObjectList(linkedDataObjects);
        }

        private async Task<IEnumerable<IDataObject>> ExecuteGetLinkedDataObjectsQueryAsync(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, IList<LinkResultObject> links, 
            Query query, bool includeUncommittedRecords, bool needsLinkAttributes)
        {
            var linkedDataObjectList = await _dataObjectUtil.GetLinkedDataObjects(links, query, includeUncommittedRecords, needsLinkAttributes);
            var filteredLinkedDataObjectList = await FilterLinkedDataObjectsAsync(linkedDataObjectList, query, includeUncommittedRecords);

            var sourceDataObject = await GetDataObject(sourceGuid, sourceObjectTypeName);
            var result = filteredLinkedDataObjectList.Select(linkedDataObject =>
            {
                ExtendDataObjectWithSourceFields(linkedDataObject.DataObject, sourceDataObject);
                ExtendDataObjectWithLinkFields(linkedDataObject);

                return linkedDataObject.DataObject;
            }).ToList();

            return result;
        }

        private async Task<IReadOnlyList<LinkedDataObject>> FilterLinkedDataObjectsAsync(IReadOnlyList<LinkedDataObject> linkedDataObjectList, Query query, bool includeUncommittedRecords)
        {
            // An empty list returns at once, which also keeps the code below from indexing element
            // 0 to pick the object type for the resolver.
            if (linkedDataObjectList.Count <= 0)
            {
                return linkedDataObjectList;
            }
            
            if (includeUncommittedRecords)
            {
                // The object type for the whole list is taken from the first element, so every
                // entry is expected to share one type.
                var clone = await IOC.Resolve<IUnsyncedDataObjectResolver>().IncludeUnsyncedRecords(linkedDataObjectList[0].DataObject.ObjectTypeName, linkedDataObjectList.Select(x => x.DataObject)
                    .ToDataObjectList(), CancellationToken.None);

                // Maps each record returned by the unsynced resolver back to its original
                // LinkedDataObject by key string, so link metadata survives; records the resolver
                // adds that have no original link are dropped by the null check.
                return clone
                    .Select(linkDataObject => linkedDataObjectList.FirstOrDefault(x => x.DataObject.GetKeyString() ==  linkDataObject.GetKeyString()))
                    .Where(x => x != null && (!x.DataObject.Fields.ContainsKey(FieldName.MODIFICATIONFLAG) || (((ModificationFlag)Convert.ToInt32(x.DataObject.Fields[FieldName.MODIFICATIONFLAG]) & (ModificationFlag.NeedsCalculation | ModificationFlag.WaitingForCalculation)) == 0)))
                    .ToList();
            }

            // Same calculation-flag filter as above, applied without merging unsynced records.
            return linkedDataObjectList.Where(x => !x.DataObject.Fields.ContainsKey(FieldName.MODIFICATIONFLAG) || (((ModificationFlag)Convert.ToInt32(x.DataObject.Fields[FieldName.MODIFICATIONFLAG]) & (ModificationFlag.NeedsCalculation | ModificationFlag.WaitingForCalculation)) == 0)).ToList();
        }

        private void ExtendDataObjectWithSourceFields(IDataObject dataObject, IDataObject sourceDataObject)
        {
            if (dataObject == null || sourceDataObject == null)
            {
                return;
            }

            dataObject.SetField((FieldName)"SOURCE_OBJECT_TYPE_FOR_CUSTOM_QUERY", (string) sourceDataObject.ObjectTypeName);

            foreach (var field in sourceDataObject.Fields)
            {
                dataObject.SetField((FieldName)string.Format("{0}.{1}", ObjectTypeName.SourceTypeName, field.Key), field.Value);
            }
        }

        private void ExtendDataObjectWithLinkFields(LinkedDataObject linkedDataObject)
        {
            var linkResultObject = linkedDataObject.LinkResult;
            _backendLinkHandler.SetLinkQueryResultParameters(linkedDataObject.DataObject, linkResultObject.Source.ObjectTypeName, linkResultObject.Target.ObjectTypeName, linkResultObject.Attribute, linkResultObject.Direction, linkResultObject.TableDirection, linkResultObject.Source.Role, linkResultObject.Target.Role);
        }

        #endregion

        #region Handler for synchronization data

        private async Task<bool> IsTimeFrameSynchronized(DateTime intervalStartTime, DateTime intervalEndTime)
        {
            var syncDataObject = await _syncDatabaseHandler.GetSyncDataObject();
            var syncTimeFrameList = syncDataObject.SyncTimeFrameDataObjectList.Select(c => c.ConvertToSyncTimeFrame());
            var syncTimeFrame = syncTimeFrameList.GetSyncTimeFrame(intervalStartTime, intervalEndTime);

            // The interval counts as synchronized only when one synced time frame fully covers it;
            // partial overlap returns false.
            return (syncTimeFrame != null && syncTimeFrame.TimeFrameStart <= intervalStartTime && syncTimeFrame.TimeFrameEnd >= intervalEndTime);
        }

        #endregion

        private static bool IsFilteringSearchTerm(string searchTerm)
        {
            // "%" and "*" are treated as match-all wildcards, so they add no search condition,
            // just like null, empty or whitespace.
            return !string.IsNullOrWhiteSpace(searchTerm) && searchTerm != "%" && searchTerm != "*";
        }

        private async Task<IEnumerable<IDataObject>> FilterDataObjectListByTeam(ObjectTypeName objectTypeName, IEnumerable<IDataObject> dataObjectList, TeamFilter teamFilter)
        {
            if (teamFilter == null)
            {
                return dataObjectList;
            }

            var dataObjectListFiltered = new List<IDataObject>();
            var teamFilterEvaluator = await TeamFilterEvaluatorFactory.GetTeamFilterEvaluatorForObjectTypeAsync(objectTypeName, teamFilter);

            foreach (var dataObject in dataObjectList)
            {
                // Records missing either the assignment or the position GUID are dropped whenever
                // a team filter is given.
                if (dataObject.Fields.TryGetValue(FieldName.ASSIGNEMENTGUID, out var teamManagerGuid) &&
                    dataObject.Fields.TryGetValue(FieldName.POSITIONGUID, out var teamMemberGuid) &&
                    await teamFilterEvaluator.EvaluateTeamFilterAsync((GUID)teamManagerGuid, (GUID)teamMemberGuid))
                {
                    dataObjectListFiltered.Add(dataObject);
                }
            }

            return dataObjectListFiltered;
        }
    }
}
