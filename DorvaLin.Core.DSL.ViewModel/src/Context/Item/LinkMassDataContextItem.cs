using VelreRa.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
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
	/// <summary> Mass data context item used for handling queries that use a link (e.g. link from Accounts to Contacts). </summary>
	public class LinkMassDataContextItem : GenericPageableMassDataContextItemBase,
		IContextItemWithDependency,
		IContextItem,
		IContextItemWithDataObjectSource,
		IMassDataContextItemWithAggregation,
		IMassDataContextItemWithObjectType,
		IMassDataContextItem,
		IContextItemWithManualChangeDetection,
		IContextItemWithChangeDetection,
		IContextItemWithObjectType,
		IMassDataContextItemWithSearch,
		ICloneableContextItem,
		IContextItemWithDataObjectEnumerator,
		IMassDataContextItemWithCustomOrdering,
		IMassDataContextItemWithOrdering,
		IMassDataContextItemWithLinkedData,
		IMassDataContextItemWithStatelessLoading,
		IMassDataContextItemWithPaging,
		IMassDataContextItemWithQuery,
		IContextItemWithSourceTargetObjectTypes
	{
		// --- Backend contracts ---

		private readonly IBackend _backend;

		// --- Utilities ---

		private readonly ICoreDataObjectFactory _coreDataObjectFactory;
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly IFieldResolverService _fieldResolverService;
		private readonly IDataObjectRepository _dataObjectRepository;
		private readonly IValueFormatterService _valueFormatterService;

		// --- Server Features ---

		private readonly IServerFeatureSet _serverFeatureSet;

		// --- Lock & Cancellation Token ---

		private readonly object _loadLock = new object();
		private CancellationTokenSource _loadCancellationTokenSource;

		// --- Context References and Source ---

		private IContextItemWithDataObject _sourceContextItem;
		private ContextItemReference _sourceContextItemReference = ContextItemReference.Primary;

		// --- Definition ---

		private LinkMassDataContextItemDefinition _definition;
		private IObjectTypeDefinition _sourceObjectTypeDefinition;
		private IObjectTypeDefinition _targetObjectTypeDefinition;

		// --- Source Data Object ---

		private CoreDataObjectReference _sourceCoreDataObjectReference;
		private Boolean _initialSourceSet;
		private Boolean _targetObjectTypeAvailable;

		/// <summary> Object type of the source object (case_contact source object type is account). </summary>
		public ObjectType SourceObjectType => _definition.SourceObjectType;

		/// <summary> GUID of the current source object passed to the link query. </summary>
		public GUID SourceGguid => _sourceCoreDataObjectReference?.Gguid;

		/// <summary> True if the current source object is loaded. </summary>
		public Boolean SourceValid => _sourceCoreDataObjectReference != null;

		/// <summary> Event triggered when context item replaces its source. The source data object itself may not be changed. </summary>
		public event EventHandler SourceReplaced;

		// --- Resolved interface implementations ---

		/// <inheritdoc />
		public ContextItemReferences RequiredContextItemDependencies => _sourceCoreDataObjectReference != null
			? ContextItemReferences.None
			: ContextItemReferences.Single(_sourceContextItemReference);

		/// <inheritdoc />
		public ObjectType ObjectType => _definition.TargetObjectType;

		ObjectType IContextItemWithSourceTargetObjectTypes.TargetObjectType => ObjectType;

		#region Query

		/// <inheritdoc />
		public Query Query
		{
			get => GetQuery();
			set => UpdateQuery(value);
		}

		#endregion

		// --- Construction ---

		/// <inheritdoc />
		public LinkMassDataContextItem(IBackend backend,
			ICoreDataObjectFactory coreDataObjectFactory,
			IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
			IFieldResolverService fieldResolverService,
			IDataObjectRepository dataObjectRepository,
			IValueFormatterService valueFormatterService,
			IServerFeatureSet serverFeatureSet) : base(null)
		{
			_backend = backend;
			_coreDataObjectFactory = coreDataObjectFactory;
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_fieldResolverService = fieldResolverService;
			_dataObjectRepository = dataObjectRepository;
			_valueFormatterService = valueFormatterService;
			_serverFeatureSet = serverFeatureSet;
			PageSize = 50; // This mass data context does not support flexible page sizes, so use a value that was found to work.
		}

		protected override void Initialize()
		{
			base.Initialize();

			_definition = (LinkMassDataContextItemDefinition) Definition;
			_sourceContextItemReference = ContextItemReference.CreateNamed(_definition.SourceContextItemName);
			LinkQueryDescriptions = CreateLinkQueryDescriptions().ToArray();

			if (MassData == null)
			{
				ReplaceMassData(new CoreMassData());
			}

			// Both definitions must resolve; otherwise the item stays without summary, change
			// tracking or caption, and _targetObjectTypeAvailable stays false, so paged loading
			// returns without downloading.
			if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectType, out IObjectTypeDefinition targetObjectTypeDefinition)
				|| !_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(SourceObjectType, out IObjectTypeDefinition sourceObjectTypeDefinition))
			{
				return;
			}

			_targetObjectTypeDefinition = targetObjectTypeDefinition;
			_sourceObjectTypeDefinition = sourceObjectTypeDefinition;
			SummaryConfiguration = SummaryConfiguration.CreateWithOverride(targetObjectTypeDefinition, _definition.Summary);

			// Comparing by name lets a link of a type to itself (e.g. account to account) register
			// with the tracker under that one name instead of listing it twice.
			if (ObjectType.Name == SourceObjectType.Name)
			{
				// If both object types are the same then declare dependency on only one.
				ChangeTrackerToken = _dataObjectRepository.ObjectTypeTracker.GetUpdateTrackerToken(ObjectType.Name);
			}
			else
			{
				ChangeTrackerToken = _dataObjectRepository.ObjectTypeTracker.GetUpdateTrackerToken(new[] { ObjectType.Name, SourceObjectType.Name });
			}

			// Set only after both definitions resolved and the tracker token exists;
			// LoadPagedMassDataAsync checks this flag before every download.
			_targetObjectTypeAvailable = true;

			if (!String.IsNullOrEmpty(targetObjectTypeDefinition.DisplayNamePlural))
			{
				Caption = targetObjectTypeDefinition.DisplayNamePlural;
			}
		}

		private IEnumerable<LinkQueryDescription> CreateLinkQueryDescriptions()
		{
			if (_definition?.Attributes == null || !_definition.Attributes.Any())
			{
				yield break;
			}

			// Roles are matched by index, so with one attribute, two source roles and three target
			// roles this yields three descriptions, the third with a null source role.
			Int32 entryCount = _definition.Attributes.Count;
			Int32 maximumRoleCount = Math.Max(_definition.SourceRoles?.Count ?? 0, _definition.TargetRoles?.Count ?? 0);
			// Several attributes, or one attribute with no roles, give one description per
			// attribute with both roles null.
			if (entryCount == 1 && maximumRoleCount > 0)
			{
				// We assume that the attribute is always the same, and roles are defined for every index.
				// => Expand to LinkQuery for each role pair.
				var attribute = _definition.Attributes.First();
				for (var index = 0; index < maximumRoleCount; ++index)
				{
					yield return new LinkQueryDescription
					{
						Attribute = attribute,
						SourceRole = _definition.SourceRoles?.ElementAtOrDefault(index),
						TargetRole = _definition.TargetRoles?.ElementAtOrDefault(index),
						Direction = _definition.LinkDirection
					};
				}

				yield break;
			}

			foreach (var attribute in _definition.Attributes)
			{
				yield return new LinkQueryDescription
				{
					Attribute = attribute,
					Direction = _definition.LinkDirection,
					SourceRole = null,
					TargetRole = null
				};
			}
		}

		/// <summary> Initializes the mass data context with similar dependencies. </summary>
		/// <param name="dependencies"> Context item dependencies to initialize with. </param>
		public void InitializeDependencies(IContextItemDependencies dependencies)
		{
			// The source reference is named by the definition, so this must run after Initialize;
			// if the dependency is absent the source item stays null and the source is read only
			// from InitializeDataObjectSource calls.
			if (dependencies.TryGet(_sourceContextItemReference, out IContextItemWithDataObject sourceContextItem))
			{
				_sourceContextItem = sourceContextItem;
			}
		}

		// --- Source handling ---

		private void AttachToSourceReplacedEvent()
		{
			if (_sourceContextItem is IContextItemWithReplaceableDataObject withReplaceableDataObject)
			{
				withReplaceableDataObject.DataObjectReplaced += OnSourceDataObjectReplaced;
			}
		}

		private void DetachFromSourceReplacedEvent()
		{
			if (_sourceContextItem is IContextItemWithReplaceableDataObject withReplaceableDataObject)
			{
				withReplaceableDataObject.DataObjectReplaced -= OnSourceDataObjectReplaced;
			}
		}

		private void OnSourceDataObjectReplaced(IContextItemWithDataObject contextItem, DataObjectReplacedEventArgs eventArgs)
		{
			// A replaced source object resets or reloads through InitializeDataObjectSource, then
			// change detection is raised so observers refresh as well.
			InitializeDataObjectSource(contextItem.CoreDataObjectReference);
			NotifyChangeDetected();
		}

		/// <summary> Initializes the object provider with the specified source data object (the source data object is supplied by the data object context item). </summary>
		public void InitializeDataObjectSource(CoreDataObjectReference coreDataObjectReference)
		{
			// The reference is stored before SourceReplaced fires, so handlers already see the new
			// SourceGguid and SourceValid.
			_sourceCoreDataObjectReference = coreDataObjectReference;
			SourceReplaced?.Invoke(this, EventArgs.Empty);

			// A null source empties the list; a non-null source reloads only after the first
			// source was set, because the first one comes from LoadInitialAsync, which loads
			// anyway.
			if (SourceGguid == null)
			{
				Reset();
			}
			else if (_initialSourceSet)
			{
				ReloadAsync().Forget();
			}

			// Set even when the first source is null, so any later non-null source triggers a
			// reload.
			_initialSourceSet = true;
		}

		/// <summary> Returns the current source in an awaitable async task. </summary>
		public Task<ICoreDataObject> GetSourceAsync()
		{
			// No source yet yields a completed task with null rather than an exception.
			if (_sourceCoreDataObjectReference == null)
			{
				return Task.FromResult<ICoreDataObject>(null);
			}

			return _sourceCoreDataObjectReference.GetAsync();
		}

		/// <summary> Initializes the link query to use for loading target mass data entities. </summary>
		/// <param name="linkQueryDescription"> Link query description to use. </param>
		public void InitializeLinkQuery(LinkQueryDescription linkQueryDescription)
		{
			// Replaces every description built from the definition, including the expanded role
			// pairs.
			LinkQueryDescriptions = new[] { linkQueryDescription };
		}

		// --- Loading ---

		/// <summary> The currently active link query. </summary>
		public IReadOnlyCollection<LinkQueryDescription> LinkQueryDescriptions { get; private set; }

		/// <summary> True if the link query needs attributes of the link objects (intersect entities). </summary>
		public Boolean? NeedsLinkAttributes { get; set; }

		protected override async Task LoadInitialAsync()
		{
			// The source must be in place before InitializeQueryAsync so that queries set from
			// outside can refer to it.
			await base.LoadInitialAsync();

			// If we do not have a source object yet (but the context item as is) tries to fetch from item (happens on initial page load).
			if (_sourceCoreDataObjectReference == null && _sourceContextItem != null)
			{
				InitializeDataObjectSource(_sourceContextItem.CoreDataObjectReference);
			}

			// Initialize the query processor after we haven't replaced the source coredataobject reference, so externally set queries can use their source (#3997762).
			await InitializeQueryAsync(_targetObjectTypeDefinition);

			// Attached last, so a replacement raised during the initial load does not start a
			// second reload.
			AttachToSourceReplacedEvent();
		}

		protected override async Task LoadPagedMassDataAsync(Int32 pageIndex, Int32 entriesPerPage)
		{
			// Without a source or a resolved target type there is nothing to link against; the
			// existing data and message stay unchanged.
			if (SourceGguid == null || SourceObjectType == null || !_targetObjectTypeAvailable)
			{
				return;
			}
			// Cancels any running download and creates a fresh token source, which the call below
			// depends on being non-null.
			AbortLoading();
			Message = MassDataMessage.None;

			try
			{
				FieldName[] fieldsToDownload = ResolveFieldsToLoad()?.ToArray();
				ICoreMassData itemData = await DownloadMassDataAsync(pageIndex, entriesPerPage, SearchTerm, fieldsToDownload, Query, NeedsLinkAttributes ?? false, _loadCancellationTokenSource.Token);
				UpdatePagedMassData(pageIndex, itemData);
				Message = this.GetSearchMessage();
			}
			catch (OfflineNotSupportedException)
			{
				Message = MassDataMessage.OfflineNotSupported;
			}
			catch (NoConnectionException)
			{
				// Without a connection only a search shows a message; a plain list keeps its
				// previous message, which was cleared above.
				if (!string.IsNullOrEmpty(SearchTerm))
				{
					Message = MassDataMessage.OfflineNotSupported;
				}
			}
			catch (Exception x) when (x is TaskCanceledException || x is BackendException)
			{
				// Loading was cancelled explicitly or an unknown backend error occured.
			}
			catch (QueryProcessingException)
			{
				// An invalid query empties the list instead of keeping stale rows.
				Reset();
			}
		}

		// --- Field Getting ---

		private IEnumerable<FieldName> ResolveFieldsToLoad()
		{
			// If any ColumnConfiguration has a SourceType field name the result fields are ResolveTargetFields plus ResolveSourceFields.
			if (ColumnConfigurations == null || !ColumnConfigurations.Any(column => column.FieldName.IsSourceField()))
			{
				// Without source-qualified columns, all fields come from the target type through
				// the base resolver.
				return ResolveFieldsToLoad(_fieldResolverService, ObjectType);
			}

			// Source columns are resolved against the source type and re-qualified with the source
			// type name, so the backend can tell them from target fields; the source GGUID is
			// always added.
			ColumnConfigurations.Bucketize(column => column.FieldName.IsSourceField(), out var sourceColumns, out var targetColumns);
			return ResolveTargetFields(targetColumns).Union(ResolveSourceFields(sourceColumns));
		}

		private IEnumerable<FieldName> ResolveTargetFields(IEnumerable<ColumnConfiguration> targetColumns)
		{
			return _fieldResolverService.ResolveFieldsForTable(ObjectType, SummaryConfiguration, GetUnqualifiedFieldNames(targetColumns));
		}

		private IEnumerable<FieldName> ResolveSourceFields(IEnumerable<ColumnConfiguration> sourceColumns)
		{
			return _fieldResolverService.ResolveDatabaseFields(SourceObjectType, GetUnqualifiedFieldNames(sourceColumns).Union(FieldNames.Gguid.Yield()))
				.Select(field => field.FullyQualify(ObjectTypeName.SourceTypeName));
		}

		private IEnumerable<FieldName> GetUnqualifiedFieldNames(IEnumerable<ColumnConfiguration> columns)
		{
			foreach (ColumnConfiguration column in columns)
			{
				// The object type prefix is dropped here because each group is already resolved
				// against its own type.
				column.FieldName.ExtractObjectTypeNameAndFieldName(out _, out FieldName fieldName);
				yield return fieldName;
			}
		}

		// --- Download ---

		private async Task<ICoreMassData> DownloadMassDataAsync(Int32 pageIndex, Int32 entriesPerPage, String searchTerm, IReadOnlyCollection<FieldName> fieldNames, Query query, Boolean needsLinkAttributes, CancellationToken cancellationToken = default)
		{
			// A custom ordering replaces the query's order-by for every download, including
			// enumerators and LoadMassDataAsync.
			query = query.OverrideOrderBy(_customOrdering);
			// An uncommitted source record is searched offline, since it can exist only on the
			// device.
			Boolean searchWhileOffline = _sourceContextItem?.DataObject?.IsUncommitted == true;

			// Treat empty search term, a single asterisk or % as null.
			searchTerm = String.IsNullOrWhiteSpace(searchTerm) || searchTerm.Equals("*") || searchTerm.Equals("%") ? null : searchTerm.Replace('*', '%');

			IDataObjectList dataObjects = await _backend.GetLinkedDataObjects(
				SourceObjectType.Name,
				SourceGguid,
				ObjectType.Name,
				LinkQueryDescriptions,
				query,
				searchTerm,
				CreateBackendTags(SearchedTags),
				pageIndex,
				entriesPerPage,
				fieldNames,
				needsLinkAttributes,
				true,
				searchWhileOffline,
				cancellationToken
			);

			return _coreDataObjectFactory.CreateCoreMassData(dataObjects, ObjectType);
		}

		// --- Aggregation ---

		/// <inheritdoc />
		public async Task<ICoreUngroupedAggregation> LoadAggregationAsync(FieldName aggregationFieldName, AggregationFunction function, CancellationToken cancellationToken = default)
		{
			// A bad field or function throws even when there is no source, so configuration errors
			// show up before the count shortcut below.
			if (!AggregationUtils.TryGetAggregatedFieldDefinition(_objectTypeDefinitionRepository, ObjectType, aggregationFieldName, function, out IFieldDefinition aggregationFieldDefinition) ||
				!AggregationUtils.TryGetBackendAggregationFunction(function, out GroupedValueAggregation backendAggregationFunction))
			{
				throw new ContextItemLoadingException("Invalid ungrouped aggregation configuration.");
			}

			// If there is no link source we cannot load aggregations.
			if (SourceGguid == null || SourceObjectType == null)
			{
				// Only Count has a meaningful value without a source; for other functions there is
				// no value to report, so this throws.
				if (function == AggregationFunction.Count)
				{
					// For count it's ok to return 0, since then we have no associated objects :-)
					return new CoreUngroupedAggregation(_valueFormatterService, new AggregatedValue(0), function, ObjectType, aggregationFieldDefinition);
				}

				throw new ContextItemLoadingException("Link source is required for ungrouped aggregation.");
			}

			try
			{
				GroupedValueList aggregations = await _backend.GetAggregatedLinkedDataObjects(ObjectType.Name, aggregationFieldName, backendAggregationFunction, (FieldName)null, SourceObjectType.Name, SourceGguid, LinkQueryDescriptions, Query, true, cancellationToken);
				// A null or empty result list yields an aggregation built from a null value rather
				// than an error.
				return new CoreUngroupedAggregation(_valueFormatterService, new AggregatedValue(aggregations?.Values?.FirstOrDefault()?.Value), function, ObjectType, aggregationFieldDefinition);
			}
			catch (OperationCanceledException)
			{
				// Cancellation passes through unwrapped so callers can tell it apart from a
				// loading failure.
				throw;
			}
			catch (Exception backendError)
			{
				throw new ContextItemLoadingException("Failed loading ungrouped aggregation data.", backendError);
			}
		}

		/// <inheritdoc />
		public async Task<ICoreGroupedAggregation> LoadGroupedAggregationAsync(FieldName aggregationFieldName, AggregationFunction function, FieldName groupByFieldName, CancellationToken cancellationToken = default)
		{
			// Unlike the ungrouped overload, a missing source is a configuration error here, and
			// grouping by the aggregated field itself is rejected.
			if (SourceGguid == null || SourceObjectType == null ||
				!AggregationUtils.TryGetAggregatedFieldDefinition(_objectTypeDefinitionRepository, ObjectType, aggregationFieldName, function, out IFieldDefinition aggregationFieldDefinition) ||
				!AggregationUtils.TryGetGroupFieldDefinition(_objectTypeDefinitionRepository, ObjectType, groupByFieldName, out IFieldDefinition groupByFieldDefinition) ||
				!AggregationUtils.TryGetBackendAggregationFunction(function, out GroupedValueAggregation backendAggregationFunction) ||
				aggregationFieldDefinition.FieldName == groupByFieldDefinition.FieldName)
			{
				throw new ContextItemLoadingException("Invalid grouped aggregation configuration.");
			}

			try
			{
				GroupedValueList aggregations = await _backend.GetAggregatedLinkedDataObjects(ObjectType.Name, aggregationFieldName, backendAggregationFunction, groupByFieldName, SourceObjectType.Name, SourceGguid, LinkQueryDescriptions, Query, true, cancellationToken);
				return new CoreDefaultGroupedAggregation(_valueFormatterService, aggregations, function, ObjectType, groupByFieldDefinition, aggregationFieldDefinition);
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception backendError)
			{
				throw new ContextItemLoadingException("Failed loading grouped aggregation data.", backendError);
			}
		}

		/// <inheritdoc />
		public async Task<ICoreGroupedAggregation> LoadGroupedAggregationAsync(FieldName aggregationFieldName, AggregationFunction function, IReadOnlyList<AggregationGroupDefinition> aggregationGroups, CancellationToken cancellationToken = default)
		{
			// At least one group definition is required; each group's Where filter becomes one
			// backend filter, in the same order as aggregationGroups.
			if (SourceGguid == null || SourceObjectType == null || !AggregationUtils.TryGetAggregatedFieldDefinition(_objectTypeDefinitionRepository, ObjectType, aggregationFieldName, function, out IFieldDefinition aggregationFieldDefinition) || aggregationGroups?.Any() != true || !AggregationUtils.TryGetBackendAggregationFunction(function, out GroupedValueAggregation backendAggregationFunction))
			{
				throw new ContextItemLoadingException("Invalid grouped aggregation configuration.");
			}

			try
			{
				IQueryFilter[] aggregationFilters = aggregationGroups.Select(groupDefinition => groupDefinition.Where).ToArray();
				GroupedValueList aggregations =
					await _backend.GetAggregatedLinkedDataObjects(ObjectType.Name, aggregationFieldName, backendAggregationFunction, aggregationFilters, SourceObjectType.Name, SourceGguid, LinkQueryDescriptions, Query, true, cancellationToken);
				return new CoreCustomGroupedAggregation(_valueFormatterService, aggregations, function, aggregationGroups, ObjectType, aggregationFieldDefinition);
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception backendError)
			{
				throw new ContextItemLoadingException("Failed loading grouped aggregation data.", backendError);
			}
		}

		// --- Abort ---

		public override void AbortLoading()
		{
			// The lock keeps concurrent calls from replacing the token source while another
			// cancels it, so every started download sees either the old token cancelled or the new
			// one.
			lock (_loadLock)
			{
				_loadCancellationTokenSource?.Cancel();
				_loadCancellationTokenSource = new CancellationTokenSource();
			}
		}

		#region Smart Tag Search

		/// <inheritdoc />
		public Boolean TagSearchAvailable => _serverFeatureSet.SmartTags.IsAvailable && TagUtils.AreTagsSupported(_targetObjectTypeDefinition);

		private IReadOnlyCollection<ICoreSmartTag> _searchedTags;

		/// <inheritdoc />
		public IReadOnlyCollection<ICoreSmartTag> SearchedTags
		{
			// Never null for readers, so CreateBackendTags and clones always get a collection.
			get => _searchedTags ?? Array.Empty<ICoreSmartTag>();
			private set => _searchedTags = value;
		}

		/// <summary>
		/// Search term used for search.
		/// </summary>
		public String SearchTerm { get; private set; } = String.Empty;

		/// <summary>
		/// Triggered when the search term or tags changed.
		/// </summary>
		public event EventHandler SearchCriteriaChanged;

		/// <summary>
		/// Executes a new search with the provided search term.
		/// </summary>
		/// <param name="searchTerm"></param>
		public async Task ExecuteSearchAsync(String searchTerm)
		{
			SetSearchCriteria(searchTerm, null);
			Reset();
			await LoadAsync();
		}

		/// <summary>
		/// Executes a new search with the provided search term and smart tags.
		/// </summary>
		/// <param name="searchTerm"></param>
		/// <param name="tags"></param>
		public async Task ExecuteSearchAsync(String searchTerm, IEnumerable<ICoreSmartTag> tags)
		{
			// The tags are copied, so later changes to the caller's collection do not affect this
			// search.
			SetSearchCriteria(searchTerm, new List<ICoreSmartTag>(tags));
			Reset();
			await LoadAsync();
		}

		/// <summary>
		/// Resets search terms and tags.
		/// </summary>
		public void ClearSearch()
		{
			// Clearing does not reload; the list stays empty until the next load.
			SetSearchCriteria(String.Empty, null);
			Message = MassDataMessage.None;
			Reset();
		}

		private void SetSearchCriteria(String searchTerm, IReadOnlyCollection<ICoreSmartTag> tags)
		{
			SearchTerm = searchTerm;
			SearchedTags = tags;
			RaiseSearchCriteriaChanged();
		}

		/// <summary>
		/// Triggers the search criteria changed event.
		/// </summary>
		private void RaiseSearchCriteriaChanged()
		{
			SearchCriteriaChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		protected override Task<IReadOnlyCollection<ColumnConfiguration>> GetColumnConfigurationsAsync()
		{
			// Default view columns are qualified as target fields so CreateColumnConfiguration can
			// route them to the target definition.
			IEnumerable<DisplayColumn> defaultViewDisplayColumns = _targetObjectTypeDefinition?.DefaultViewDisplayColumns?.Select(column => new DisplayColumn(column.Field.FullyQualify(ObjectTypeName.TargetTypeName), column.Width));
			return Task.FromResult(CreateColumnConfigurations(defaultViewDisplayColumns));
		}

		protected override ColumnConfiguration CreateColumnConfiguration(FieldName fieldName, Int32? width = null)
		{
			fieldName.ExtractObjectTypeNameAndFieldName(out ObjectTypeName expectedObjectType, out FieldName objectField);

			IObjectTypeDefinition objectTypeDefinition;
			// A field qualified with neither the source nor the target type name yields no column.
			if (expectedObjectType.IsSourceType())
			{
				objectTypeDefinition = _sourceObjectTypeDefinition;
			}
			else if (expectedObjectType.IsTargetType())
			{
				objectTypeDefinition = _targetObjectTypeDefinition;
			}
			else
			{
				return null;
			}

			IFieldDefinition fieldDefinition = GetFieldDefinition(objectTypeDefinition, objectField);
			// Source columns keep their qualified name so ResolveFieldsToLoad can recognise them;
			// target columns use the bare field name. Hidden fields are dropped, but unknown
			// fields still get a column captioned with their name.
			return fieldDefinition == null || !fieldDefinition.Hidden
				? new ColumnConfiguration((String.IsNullOrEmpty(fieldDefinition?.DisplayName) ? (String) objectField : fieldDefinition.DisplayName), expectedObjectType.IsSourceType() ? fieldName : objectField, fieldDefinition?.IsDatabaseField ?? false, width)
				: null;
		}

		// --- Clone ---

		/// <inheritdoc />
		public IContextItem Clone()
		{
			// The clone's source is set before its query, mirroring LoadInitialAsync, and its
			// search criteria are set without reloading.
			var contextItem = new LinkMassDataContextItem(_backend, _coreDataObjectFactory, _objectTypeDefinitionRepository, _fieldResolverService, _dataObjectRepository, _valueFormatterService, _serverFeatureSet);
			contextItem.Initialize(Definition);
			contextItem.InitializeDataObjectSource(_sourceCoreDataObjectReference);
			contextItem.PageSize = PageSize;
			contextItem.NeedsLinkAttributes = NeedsLinkAttributes;
			contextItem.Query = Query;
			if (CustomOrderingSet)
			{
				contextItem.SetCustomOrdering(_customOrdering);
			}
			contextItem.Caption = Caption;
			contextItem.SetSearchCriteria(SearchTerm, SearchedTags);

			// The loaded objects are copied into new mass data, so the clone shows the same rows
			// without a download.
			contextItem.ReplaceMassData(new CoreMassData(MassData.Objects));
			contextItem.Message = Message;

			return contextItem;
		}

		// --- Object Enumerator ---

		/// <inheritdoc />
		public ICoreDataObjectEnumerator CreateEnumerator(CoreDataObjectEnumerationOptions options = null)
		{
			if (SourceGguid == null || SourceObjectType == null)
			{
				return EmptyCoreDataObjectEnumerator.Instance;
			}

			// Without required fields the field list is null, and no search term or link
			// attributes are used.
			IReadOnlyCollection<FieldName> fieldNames = options?.RequiredFieldNames != null ? _fieldResolverService.ResolveDatabaseFields(ObjectType, options.RequiredFieldNames) : null;
			return new PagedLoaderCoreDataObjectEnumerator(async (Int32 pageIndex, Int32 pageSize) =>
				(await DownloadMassDataAsync(pageIndex, pageSize, null, fieldNames, Query, false))?.Objects,
				options?.PageSize
			);
		}

		// --- Mass Data Loading ---

		/// <inheritdoc />
		public async Task<ICoreMassData> LoadMassDataAsync(IReadOnlyCollection<FieldName> fieldNames, Int32 page = 1, Int32 pageSize = 100, Query additionalQuery = null, CancellationToken cancellationToken = default)
		{
			// With no source this returns empty data instead of throwing, matching
			// CreateEnumerator.
			if (SourceGguid == null || SourceObjectType == null)
			{
				return _coreDataObjectFactory.CreateEmptyCoreMassData();
			}

			// Resolve the actual fields to load (accounting for direct relations and mass data field dependencies).
			IReadOnlyCollection<FieldName> resolvedFields = _fieldResolverService.ResolveDatabaseFields(ObjectType, fieldNames);
			Query query = MergeQuery(additionalQuery);
			return await DownloadMassDataAsync(page, pageSize, null, resolvedFields, query, false, cancellationToken);
		}

		private Query MergeQuery(Query additionalQuery)
		{
			if (additionalQuery == null)
			{
				return Query;
			}

			var queryProcessor = CreateQueryProcessor(additionalQuery, _targetObjectTypeDefinition);
			Query processedAdditionalQuery = queryProcessor.ProcessedQuery;

			if (Query == null)
			{
				return processedAdditionalQuery;
			}

			// The additional filter always applies; its order-by and team filter override the
			// current query only when the caller gave them.
			return Query.Override(new Query { Filter = processedAdditionalQuery.Filter, OrderBy = additionalQuery.OrderBy != null ? processedAdditionalQuery.OrderBy : null, TeamFilter = additionalQuery.TeamFilter != null ? processedAdditionalQuery.TeamFilter : null }, true, default(LogicFilterType));
		}

		// --- Query Ordering ---

		private IReadOnlyList<IQueryOrdering> _customOrdering;

		/// <summary>
		/// Current sort ordering - apply custom ordering if set, otherwise the ordering from the query, and fall back to the default ordering.
		/// </summary>
		public IReadOnlyList<IQueryOrdering> Ordering => _customOrdering ?? GetQueryOrdering();

		/// <summary> Event triggered if ordering changed because of custom ordering. </summary>
		public event EventHandler OrderingChanged;

		/// <inheritdoc />
		public Boolean CustomOrderingAvailable => true;

		/// <inheritdoc />
		public event EventHandler CustomOrderingAvailableChanged
		{
			// Custom ordering is always available, so there is never a change to report and
			// handlers are ignored.
			add { }
			remove { }
		}

		/// <summary>
		/// True if ordering has been overridden.
		/// </summary>
		public Boolean CustomOrderingSet => _customOrdering != null;

		private IReadOnlyList<IQueryOrdering> GetQueryOrdering()
		{
			var queryOrdering = GetQuery()?.OrderBy;
			// Target fields lose their qualifier and source fields keep it; e.g. a
			// target-qualified "name" becomes "name".
			if (queryOrdering == null || !queryOrdering.Any(orderBy => orderBy.Field.IsQualified() && !orderBy.Field.IsSourceField()))
			{
				return queryOrdering;
			}

			// Strip the qualifier from orderings on the target entities, orderings on source entities stay qualified.
			return queryOrdering.Select(orderBy => new QueryOrdering { Field = orderBy.Field.IsSourceField() ? orderBy.Field : orderBy.Field.GetUnqualifiedFieldName(), Direction = orderBy.Direction }).ToArray();
		}

		/// <summary>
		/// Performs re-ordering.
		/// </summary>
		public async Task ReorderCustomAsync(IReadOnlyList<IQueryOrdering> customOrdering)
		{
			SetCustomOrdering(customOrdering);

			// Before the first load the ordering is only stored; the initial load then applies it.
			if (!Loaded)
			{
				return;
			}

			Reset();
			await ReloadAsync();
		}

		private void SetCustomOrdering(IReadOnlyList<IQueryOrdering> customOrdering)
		{
			IReadOnlyList<IQueryOrdering> previousOrdering = Ordering;

			_customOrdering = customOrdering;

			IReadOnlyList<IQueryOrdering> queryOrdering = Ordering;
			// OrderingChanged fires only when the effective ordering differs, comparing element by
			// element.
			if ((previousOrdering == null && queryOrdering == null) || (previousOrdering != null && queryOrdering != null && previousOrdering.SequenceEqual(queryOrdering)))
			{
				return;
			}

			OrderingChanged?.Invoke(this, EventArgs.Empty);
		}

		// --- Events ---

		protected override void OnQueryChanged(IQueryProcessor queryProcessor)
		{
			base.OnQueryChanged(queryProcessor);

			// A custom ordering hides the query's ordering, so a query change does not change the
			// effective ordering.
			if (CustomOrderingSet)
			{
				return;
			}

			OrderingChanged?.Invoke(this, EventArgs.Empty);
		}

		protected override void OnUnload()
		{
			// Detached first so a replacement during unload does not start a reload on an unloaded
			// item.
			DetachFromSourceReplacedEvent();

			base.OnUnload();
		}
	}
}
