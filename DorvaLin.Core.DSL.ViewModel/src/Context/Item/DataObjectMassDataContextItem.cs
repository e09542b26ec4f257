using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Common;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Context.Processor;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Aggregation;
using DorvaLin.Core.Framework.Data.Enumeration;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Data.Tagging;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Context.Item
{
    /// <summary>
    /// Represents a common data object mass data context item that loads data from the backend system.
    /// </summary>
    public class DataObjectMassDataContextItem : GenericPageableMassDataContextItemBase, IMassDataContextItemWithAggregation, IMassDataContextItemWithObjectType,
                                                 IContextItemWithObjectType, IMassDataContextItemWithSearch, ICloneableContextItem, IContextItemWithDataObjectEnumerator,
                                                 IMassDataContextItemWithCustomOrdering, IMassDataContextItemWithStatelessLoading, IMassDataContextItemWithQuery
    {
        /// <summary>
        /// Represents the back-end.
        /// </summary>
        protected readonly IBackend Backend;

        /// <summary>
        /// Represents the core data object factory.
        /// </summary>
        protected readonly ICoreDataObjectFactory CoreDataObjectFactory;

        /// <summary>
        /// Represents the object type definition repository.
        /// </summary>
        protected readonly IObjectTypeDefinitionRepository ObjectTypeDefinitionRepository;

        /// <summary>
        /// Represents the field resolver service.
        /// </summary>
        protected readonly IFieldResolverService FieldResolverService;

        /// <summary>
        /// Represents the data object repository.
        /// </summary>
        protected readonly IDataObjectRepository DataObjectRepository;

        /// <summary>
        /// Represents the value formatter service.
        /// </summary>
        protected readonly IValueFormatterService ValueFormatterService;

        /// <summary>
        /// Represents the server feature set.
        /// </summary>
        protected readonly IServerFeatureSet ServerFeatureSet;

        /// <summary>
        /// Represents the cancellation token source used for loading operations.
        /// </summary>
        protected CancellationTokenSource LoadCancellationTokenSource;

        /// <summary>
        /// Represents the object lock.
        /// </summary>
        private readonly object _loadLock = new object();

        /// <summary>
        /// Represents the object type definition.
        /// </summary>
        private IObjectTypeDefinition _objectTypeDefinition;

        /// <summary>
        /// Represents the backing field for the searched tags.
        /// </summary>
        private IReadOnlyCollection<ICoreSmartTag> _searchedTags;

        /// <summary>
        /// Gets the object type.
        /// </summary>
        public virtual ObjectType ObjectType => ((DataObjectMassDataContextItemDefinition)Definition).ObjectType;

        /// <summary>
        /// Gets whether tag search is supported.
        /// </summary>
        public virtual bool TagSearchAvailable => ServerFeatureSet.SmartTags.IsAvailable && TagUtils.AreTagsSupported(_objectTypeDefinition);

        /// <summary>
        /// Gets the search term.
        /// </summary>
        public string SearchTerm { get; private set; } = string.Empty;

        /// <summary>
        /// Gets the searched tags.
        /// </summary>
        public IReadOnlyCollection<ICoreSmartTag> SearchedTags
        {
            // This getter never returns null. A null value set through SetSearchCriteria reads
            // back as an empty collection, so the value can be passed to CreateBackendTags without
            // a null check.
            get => _searchedTags ?? Array.Empty<ICoreSmartTag>();
            private set => _searchedTags = value;
        }

        /// <inheritdoc />
        public event EventHandler SearchCriteriaChanged;

        /// <summary>
        /// Gets or sets the query.
        /// </summary>
        public Query Query
        {
            get => GetQuery();
            set => UpdateQuery(value);
        }

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="backend">The backend to use.</param>
        /// <param name="coreDataObjectFactory">The core data object factory to use.</param>
        /// <param name="objectTypeDefinitionRepository">The object type definition repository to use.</param>
        /// <param name="fieldResolverService">The field resolver service to use.</param>
        /// <param name="dataObjectRepository">The data object repository to use.</param>
        /// <param name="valueFormatterService">The value formatter service to use.</param>
        /// <param name="serverFeatureSet">The server feature set to use.</param>
        public DataObjectMassDataContextItem(IBackend backend, ICoreDataObjectFactory coreDataObjectFactory,
                                             IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                             IFieldResolverService fieldResolverService, IDataObjectRepository dataObjectRepository,
                                             IValueFormatterService valueFormatterService, IServerFeatureSet serverFeatureSet)
            : base((IProgressTracker)null)
        {
            // Store parameters
            Backend = backend;
            CoreDataObjectFactory = coreDataObjectFactory;
            ObjectTypeDefinitionRepository = objectTypeDefinitionRepository;
            FieldResolverService = fieldResolverService;
            DataObjectRepository = dataObjectRepository;
            ValueFormatterService = valueFormatterService;
            ServerFeatureSet = serverFeatureSet;

            // Configure page size
            PageSize = 100;
        }

        /// <inheritdoc />
        protected override void Initialize()
        {
            // Call base implementation
            base.Initialize();

            // This may be null if the definition is of another type. The later uses handle that
            // through null-conditional access.
            DataObjectMassDataContextItemDefinition definition = Definition as DataObjectMassDataContextItemDefinition;

            // Load definition
            if (!ObjectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectType, out IObjectTypeDefinition objectTypeDefinition))
                return;

            // Retain definition
            _objectTypeDefinition = objectTypeDefinition;

            // Set up summary configuration
            SummaryConfiguration = SummaryConfiguration.CreateWithOverride(objectTypeDefinition, ((MassDataContextItemDefinition)definition)?.Summary);

            // Initialize change tracker token
            ChangeTrackerToken = DataObjectRepository.ObjectTypeTracker.GetUpdateTrackerToken(ObjectType.Name);

            // Apply definition
            if (!string.IsNullOrEmpty(definition?.Title))
                Caption = definition.Title;
            else if (!string.IsNullOrEmpty(objectTypeDefinition.DisplayNamePlural))
                Caption = objectTypeDefinition.DisplayNamePlural;
        }

        /// <inheritdoc />
        protected override Task<IReadOnlyCollection<ColumnConfiguration>> GetColumnConfigurationsAsync()
            => Task.FromResult(CreateColumnConfigurations(_objectTypeDefinition?.DefaultViewDisplayColumns));

        /// <inheritdoc />
        protected override ColumnConfiguration CreateColumnConfiguration(FieldName fieldName, int? width = null)
        {
            // Resolve field definition
            fieldName.ExtractObjectTypeNameAndFieldName(out _, out FieldName nameWithoutObjectType);
            // The object-type prefix is removed first, so the lookup and the column both use the
            // plain field name. An unknown field still produces a column, captioned with its name
            // and treated as not a database field.
            IFieldDefinition fieldDefinition = GetFieldDefinition(_objectTypeDefinition, nameWithoutObjectType);

            // Check if field is hidden
            if (fieldDefinition is { Hidden: true })
                return null;

            // Create column configuration
            return new ColumnConfiguration(
                string.IsNullOrEmpty(fieldDefinition?.DisplayName) ? nameWithoutObjectType : fieldDefinition.DisplayName,
                nameWithoutObjectType,
                fieldDefinition?.IsDatabaseField ?? false, width
            );
        }

        /// <inheritdoc />
        protected override async Task LoadInitialAsync()
        {
            // Call base implementation
            await base.LoadInitialAsync();

            // Initialize query
            await InitializeQueryAsync(_objectTypeDefinition);
        }

        /// <inheritdoc />
        protected override async Task LoadPagedMassDataAsync(int pageIndex, int entriesPerPage)
        {
            // Abort loading and reset
            AbortLoading();

            // Set initial message
            Message = MassDataMessage.None;

            // Every backend call below reads the token of the source created by AbortLoading just
            // above. Loading must therefore keep aborting first, or the request would run on the
            // token of a load that was already cancelled.
            try
            {
                // Resolve data fields to load
                IReadOnlyCollection<FieldName> fieldNames = ResolveFieldsToLoad(FieldResolverService, ObjectType);

                // Load mass data
                ICoreMassData massData = await DownloadMassDataAsync(pageIndex, entriesPerPage, SearchTerm, fieldNames, Query,
                                                                     LoadCancellationTokenSource.Token);

                // Update mass data
                UpdatePagedMassData(pageIndex, massData);

                // The search message is set only after the page data has been updated, so it
                // reflects the results of the current search term and tags.
                Message = this.GetSearchMessage();
            }
            catch (OfflineNotSupportedException)
            {
                Message = MassDataMessage.OfflineNotSupported;
            }
            catch (NoConnectionException)
            {
                // With no connection, a message is shown only when a search term is set; a plain
                // listing keeps the None message set above and shows whatever page data it already
                // had.
                if (!string.IsNullOrEmpty(SearchTerm))
                    Message = MassDataMessage.OfflineNotSupported;
            }
            catch (Exception ex) when (ex is TaskCanceledException or BackendException)
            { } // Ignore cancelled or failed backend tasks
            catch (QueryProcessingException)
            {
                // Reset this context item to force re-loading it with the right query.
                Reset();
            }
        }

        /// <summary>
        /// Downloads the mass data.
        /// </summary>
        /// <param name="pageIndex">The index of the page to load.</param>
        /// <param name="entriesPerPage">The number of entries per page to load.</param>
        /// <param name="searchTerm">The search term.</param>
        /// <param name="fieldNames">The field names to load.</param>
        /// <param name="query">The query to use or <c>null</c> to use the original query.</param>
        /// <param name="cancellationToken">An optional cancellation token.</param>
        /// <returns>Returns a task representing the operation.</returns>
        private async Task<ICoreMassData> DownloadMassDataAsync(int pageIndex, int entriesPerPage, string searchTerm, IReadOnlyCollection<FieldName> fieldNames,
                                                                Query query, CancellationToken cancellationToken = default)
        {
            // Override query ordering
            query = query.OverrideOrderBy(CustomOrdering);

            // Call back-end
            if (string.IsNullOrWhiteSpace(searchTerm) || searchTerm.Equals("*") || searchTerm.Equals("%"))
                searchTerm = null;
            // A lone "*" or "%" counts as no search, and the remaining asterisks become "%"
            // wildcards, so "abc*d" is sent as "abc%d". Whitespace-only terms are also sent as
            // null, which means an unfiltered list rather than a search for blanks.
            searchTerm = searchTerm?.Replace('*', '%');
            
            DataObjectList dataObjectList
                = await Backend.GetDataObjectList(ObjectType.Name, query, searchTerm, CreateBackendTags(SearchedTags), pageIndex, entriesPerPage, fieldNames,
                                                  cancellationToken: cancellationToken);

            // Create mass data
            ICoreMassData massData = CoreDataObjectFactory.CreateCoreMassData(dataObjectList, ObjectType);

            return massData;
        }

        /// <inheritdoc />
        public async Task<ICoreUngroupedAggregation> LoadAggregationAsync(FieldName aggregationFieldName, AggregationFunction function,
                                                                          CancellationToken cancellationToken = default)
        {
            // Resolve aggregation field
            if (!AggregationUtils.TryGetAggregatedFieldDefinition(ObjectTypeDefinitionRepository, ObjectType, aggregationFieldName, function, out IFieldDefinition aggregationFieldDefinition)
                || !AggregationUtils.TryGetBackendAggregationFunction(function, out GroupedValueAggregation backendFunction))
                throw new ContextItemLoadingException("Invalid ungrouped aggregation configuration.");

            try
            {
                GroupedValueList aggregatedData = await Backend.GetAggregatedDataObjects(ObjectType.Name, aggregationFieldName, backendFunction, (FieldName)null,
                                                                                         cancellationToken: cancellationToken,
                                                                                         query: Query);

                // When the backend returns no values, or a null list, the aggregation is built
                // from null, meaning no value, rather than failing.
                return new CoreUngroupedAggregation(ValueFormatterService, new AggregatedValue(aggregatedData?.Values?.FirstOrDefault()?.Value), function, ObjectType, aggregationFieldDefinition);
            }
            catch (OperationCanceledException)
            {
                // Rethrow cancellation
                throw;
            }
            catch (Exception ex)
            {
                // Cancellation propagates unchanged. Any other failure, including backend errors,
                // is wrapped so that callers only need to handle ContextItemLoadingException.
                throw new ContextItemLoadingException("Failed loading ungrouped aggregation data.", ex);
            }
        }

        /// <inheritdoc />
        public async Task<ICoreGroupedAggregation> LoadGroupedAggregationAsync(FieldName aggregationFieldName, AggregationFunction function, FieldName groupByFieldName,
                                                                               CancellationToken cancellationToken = default)
        {
            // Resolve aggregation field
            if (!AggregationUtils.TryGetAggregatedFieldDefinition(ObjectTypeDefinitionRepository, ObjectType, aggregationFieldName, function, out IFieldDefinition aggregationFieldDefinition)
                || !AggregationUtils.TryGetGroupFieldDefinition(ObjectTypeDefinitionRepository, ObjectType, groupByFieldName, out IFieldDefinition groupFieldDefinition)
                || !AggregationUtils.TryGetBackendAggregationFunction(function, out GroupedValueAggregation backendFunction) || aggregationFieldDefinition.FieldName == groupFieldDefinition.FieldName)
                throw new ContextItemLoadingException("Invalid grouped aggregation configuration.");
            
            try
            {
                GroupedValueList aggregatedData = await Backend.GetAggregatedDataObjects(ObjectType.Name, aggregationFieldName, backendFunction, groupByFieldName,
                                                                                         cancellationToken: cancellationToken, query: Query);
                // The grouped and custom-grouped loads use the item's current Query but not the
                // search term or tags. Their totals therefore cover the query's full result set,
                // not just the records currently found.
                return new CoreDefaultGroupedAggregation(ValueFormatterService, aggregatedData, function, ObjectType, groupFieldDefinition, aggregationFieldDefinition);
            }
            catch (OperationCanceledException)
            {
                // Rethrow cancellation
                throw;
            }
            catch (Exception ex)
            {
                throw new ContextItemLoadingException("Failed loading grouped aggregation data.", ex);
            }
        }

        /// <inheritdoc />
        public async Task<ICoreGroupedAggregation> LoadGroupedAggregationAsync(FieldName aggregationFieldName, AggregationFunction function,
                                                                               IReadOnlyList<AggregationGroupDefinition> aggregationGroups, 
                                                                               CancellationToken cancellationToken = default)
        {
            // Resolve aggregation field
            if (!AggregationUtils.TryGetAggregatedFieldDefinition(ObjectTypeDefinitionRepository, ObjectType, aggregationFieldName, function, out IFieldDefinition aggregationFieldDefinition)
                || aggregationGroups == null || !aggregationGroups.Any()
                || !AggregationUtils.TryGetBackendAggregationFunction(function, out GroupedValueAggregation backendFunction))
                throw new ContextItemLoadingException("Invalid grouped aggregation configuration.");

            try
            {
                // Extract query filters
                IQueryFilter[] groupFilters = aggregationGroups.Select(groupDefinition => groupDefinition.Where).ToArray();

                // Each group definition's Where filter becomes one group, kept in the same order
                // as aggregationGroups, so the result can be matched back to the definitions
                // passed to CoreCustomGroupedAggregation.
                GroupedValueList aggregatedData = await Backend.GetAggregatedDataObjects(ObjectType.Name, aggregationFieldName, backendFunction, groupFilters,
                                                                                         cancellationToken: cancellationToken,
                                                                                         query: Query);

                return new CoreCustomGroupedAggregation(ValueFormatterService, aggregatedData, function, aggregationGroups, ObjectType, aggregationFieldDefinition);
            }
            catch (OperationCanceledException)
            {
                // Rethrow cancellation
                throw;
            }
            catch (Exception ex)
            {
                throw new ContextItemLoadingException("Failed loading grouped aggregation data.", ex);
            }
        }

        /// <inheritdoc />
        public override void AbortLoading()
        {
            // Abort loading operations
            base.AbortLoading();

            // Reset the cancellation token source
            lock (_loadLock)
            {
                // The previous source is cancelled before being replaced, so an older page load
                // still awaiting the backend ends with a cancellation instead of writing its
                // results over the newer load. The swap runs under the lock so that two concurrent
                // aborts cannot each create a source and leave one of them uncancelled.
                LoadCancellationTokenSource?.Cancel();
                LoadCancellationTokenSource = new CancellationTokenSource();
            }
        }

        /// <inheritdoc />
        public async Task ExecuteSearchAsync(string searchTerm)
        {
            // The criteria must be set before Reset and LoadAsync, because the load reads
            // SearchTerm and SearchedTags when it runs.
            SetSearchCriteria(searchTerm, null);
            Reset();
            await LoadAsync();
        }

        /// <inheritdoc />
        public async Task ExecuteSearchAsync(string searchTerm, IEnumerable<ICoreSmartTag> tags)
        {
            // The tags are copied into a new list, so later changes to the caller's sequence do
            // not alter the active search. A null sequence throws here, before anything is reset.
            SetSearchCriteria(searchTerm, new List<ICoreSmartTag>(tags));
            Reset();
            await LoadAsync();
        }

        /// <inheritdoc />
        public void ClearSearch()
        {
            // An empty string is stored rather than null, so SearchTerm keeps its non-null
            // default. Unlike ExecuteSearchAsync, this only resets and does not start a reload.
            SetSearchCriteria(string.Empty, null);
            Message = MassDataMessage.None;
            Reset();
        }

        /// <summary>
        /// Sets the search criteria without resetting this context item.
        /// </summary>
        /// <param name="searchTerm">The search term.</param>
        /// <param name="tags">The tags.</param>
        protected void SetSearchCriteria(string searchTerm, IReadOnlyCollection<ICoreSmartTag> tags)
        {
            SearchTerm = searchTerm;
            SearchedTags = tags;
            RaiseSearchCriteriaChanged();
        }

        /// <summary>
        /// Raises the search criteria changed event.
        /// </summary>
        private void RaiseSearchCriteriaChanged()
            => SearchCriteriaChanged?.Invoke(this, EventArgs.Empty);

        /// <inheritdoc />
        public virtual IContextItem Clone()
        {
            // Create new instance
            DataObjectMassDataContextItem cloneInstance = new(Backend, CoreDataObjectFactory, ObjectTypeDefinitionRepository, FieldResolverService, DataObjectRepository,
                                                              ValueFormatterService, ServerFeatureSet);

            // Initialize
            cloneInstance.Initialize(Definition);

            // Copy attributes
            cloneInstance.PageSize = PageSize;
            // Query, ordering and search criteria are copied only after Initialize, so the
            // definition's setup cannot overwrite them. SetCustomOrdering is called only when a
            // custom ordering is set, so the clone otherwise keeps its own default ordering.
            cloneInstance.Query = Query;
            if (CustomOrderingSet) cloneInstance.SetCustomOrdering(CustomOrdering);
            cloneInstance.Caption = Caption;
            // SearchedTags never returns null here, so a source that had no tags gives its clone
            // an empty collection rather than null.
            cloneInstance.SetSearchCriteria(SearchTerm, SearchedTags);

            // If mass data is loaded
            if (MassData != null)
            {
                // Copy mass data
                cloneInstance.ReplaceMassData(new CoreMassData(MassData.Objects));
            }

            // Copy message
            cloneInstance.Message = Message;

            return cloneInstance;
        }

        /// <inheritdoc />
        public IReadOnlyList<IQueryOrdering> Ordering => CustomOrdering ?? GetDefaultOrdering();

        /// <inheritdoc />
        public event EventHandler OrderingChanged;

        /// <inheritdoc />
        public bool CustomOrderingAvailable => true;

        /// <inheritdoc />
        public event EventHandler CustomOrderingAvailableChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Represents the custom ordering.
        /// </summary>
        protected IReadOnlyList<IQueryOrdering> CustomOrdering { get; private set; }

        /// <inheritdoc />
        public bool CustomOrderingSet => CustomOrdering is not null;

        /// <summary>
        /// Returns the default ordering.
        /// </summary>
        /// <returns>Returns the default ordering.</returns>
        protected virtual IReadOnlyList<IQueryOrdering> GetDefaultOrdering()
            => GetQuery()?.OrderBy;

        /// <inheritdoc />
        public async Task ReorderCustomAsync(IReadOnlyList<IQueryOrdering> customOrdering)
        {
            // The new ordering is always stored, but a reload happens only when data has already
            // been loaded. Before that, the next load picks up the ordering anyway.
            SetCustomOrdering(customOrdering);

            // If loaded, reset and reload
            if (Loaded)
            {
                // Reset comes before ReloadAsync, so pages loaded under the old ordering are
                // discarded instead of being mixed with pages in the new order.
                Reset();
                await ReloadAsync();
            }
        }

        /// <summary>
        /// Sets the custom ordering (custom query ordering).
        /// </summary>
        /// <param name="customOrdering">The custom ordering.</param>
        protected void SetCustomOrdering(IReadOnlyList<IQueryOrdering> customOrdering)
        {
            // Detect change
            IReadOnlyList<IQueryOrdering> oldOrdering = Ordering;
            // The old ordering has to be read before the assignment and the new one after it,
            // because Ordering falls back to the default ordering whenever CustomOrdering is null.
            CustomOrdering = customOrdering;
            IReadOnlyList<IQueryOrdering> newOrdering = Ordering;
            // Orderings are compared item by item, so setting an equal list again, or switching
            // between a custom ordering and an equal default ordering, raises no OrderingChanged
            // event. Null and non-null orderings are always treated as different.
            if ((oldOrdering == null && newOrdering == null) || (oldOrdering != null && newOrdering != null && oldOrdering.SequenceEqual(newOrdering)))
                return;

            OrderingChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the query has been changed.
        /// </summary>
        /// <param name="queryProcessor">The query processor.</param>
        protected override void OnQueryChanged(IQueryProcessor queryProcessor)
        {
            // Call base implementation
            base.OnQueryChanged(queryProcessor);

            // Check whether custom ordering is set
            if (CustomOrderingSet)
                return;

            // Notify about the changed default ordering
            OrderingChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Merges the given additional query with the query configured for this data object mass data context item.
        /// </summary>
        /// <param name="additionalQuery">The additional query or <c>null</c>.</param>
        /// <returns>Returns the merged query.</returns>
        private Query MergeQuery(Query additionalQuery)
        {
            // A null additional query leaves the configured query unchanged, and that query may
            // itself be null.
            if (additionalQuery == null)
                return Query;

            IQueryProcessor processor = CreateQueryProcessor(additionalQuery, _objectTypeDefinition);

            // With no configured query, the processed additional query is used as it is, ordering
            // and team filter included.
            if (Query == null)
                return processor.ProcessedQuery;

            // The additional query overrides only the filter, and overrides ordering and team
            // filter only when it sets them itself. Otherwise those parts of the configured query
            // stay in effect. The values come from the processed query, not from the raw
            // additional query.
            Query result = QueryUtils.Override(Query, new Query
            {
                Filter = processor.ProcessedQuery.Filter,
                OrderBy = additionalQuery.OrderBy != null ? processor.ProcessedQuery.OrderBy : null,
                TeamFilter = additionalQuery.TeamFilter != null ? processor.ProcessedQuery.TeamFilter : null
            });
            return result;
        }

        /// <inheritdoc />
        public async Task<ICoreMassData> LoadMassDataAsync(IReadOnlyCollection<FieldName> fieldNames, int page = 1, int pageSize = 100, Query additionalQuery = null,
                                                           CancellationToken cancellationToken = default)
        {
            // Resolve fields to load
            IReadOnlyCollection<FieldName> resolvedFieldNames = FieldResolverService.ResolveDatabaseFields(ObjectType, fieldNames);

            // Merge query
            Query query = MergeQuery(additionalQuery);

            // Download mass data
            return await DownloadMassDataAsync(page, pageSize, null, resolvedFieldNames, query, cancellationToken);
        }

        /// <inheritdoc />
        public ICoreDataObjectEnumerator CreateEnumerator(CoreDataObjectEnumerationOptions options = null)
        {
            // With no required field names in the options, null is passed down as the field list.
            IReadOnlyCollection<FieldName> fieldNames = options?.RequiredFieldNames != null
                ? FieldResolverService.ResolveDatabaseFields(ObjectType, options.RequiredFieldNames)
                : null;

            // Each page the enumerator requests reads Query again when it loads, so a change to
            // the query during the walk affects the pages that follow. These calls pass no
            // cancellation token and are not cancelled by AbortLoading.
            return new PagedLoaderCoreDataObjectEnumerator(LoadMassData, options?.PageSize);
            async Task<IEnumerable<ICoreDataObject>> LoadMassData(int pageIndex, int pageSize)
                => (await DownloadMassDataAsync(pageIndex, pageSize, null, fieldNames, Query))?.Objects;
        }
    }
}
