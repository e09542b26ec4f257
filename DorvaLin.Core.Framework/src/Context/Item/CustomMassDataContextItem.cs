/*
 * Provides a mass-data context item whose rows come from an ordered list of sources: GUID lists
 * queried through the backend, delegates that return a whole result, and delegates that return one
 * page at a time. SetDataSources hands a builder that fills the item's shared source list and
 * exclusion set. LoadPagedMassDataAsync then walks the sources in order and skips excluded GUIDs.
 * It keeps only the slice for the requested page, wraps it as core mass data and attaches any
 * overridden field handlers. Each source caches its results until Reset or ReloadMassDataAsync
 * clears them, and Clone copies configuration, search state and field overrides with empty caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using VelreRa.Extensions;

using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Context.Processor;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Data.Tagging;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Storage;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;

using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Framework.Context.Item
{
    /// <summary>
    /// A custom content part container
    /// </summary>
    public sealed class CustomMassDataContextItem : GenericPageableMassDataContextItemBase, ICustomMassDataContextItem
    {
        /// <summary>
        /// Signature of the loader behind GUID-list sources: it gets the captured GUIDs plus the
        /// same search term, 1-based page, page size, fields and token that a pageable delegate
        /// receives.
        /// </summary>
        internal delegate Task<IEnumerable<IDataObject>> CustomMassDataContextItemGuidSourceFunc(IEnumerable<GUID> gguids, string searchTerm, int pageIndex, int entriesPerPage, IReadOnlyCollection<FieldName> fieldNames, CancellationToken? cancellationToken);

        /// <summary>
        /// Common base for the source kinds; LoadDataFromSourcesAsync checks the concrete type
        /// rather than Pageable to pick how a source is read.
        /// </summary>
        internal abstract class CustomMassDataContextItemSource
        {
            public abstract bool Pageable { get; }

            /// <summary>
            /// Drops cached results so that the next read calls the delegate again.
            /// </summary>
            public abstract void ResetCache();

            /// <summary>
            /// Returns a new source over the same delegate but with an empty cache.
            /// </summary>
            public abstract CustomMassDataContextItemSource Clone();
        }

        internal class CustomMassDataPageableContextItemSource : CustomMassDataContextItemSource
        {
            public CustomMassDataPageableContextItemSource(CustomMassDataContextItemPageableSourceDelegate sourceFunc)
            {
                _sourceFunc = sourceFunc;
            }

            // Data caching
            private readonly CustomMassDataContextItemPageableSourceDelegate _sourceFunc;

            /// <summary>
            /// Sparse cache indexed by absolute item position across pages; a null slot means that
            /// position has not been loaded yet.
            /// </summary>
            private IDataObject[] _dataObjects;

            /// <summary>
            /// Stays null until a page comes back shorter than requested; it then holds the total
            /// item count and freezes the buffer size.
            /// </summary>
            private int? _finalLength;

            public override bool Pageable { get { return true; } }

            /// <summary>
            /// Serves one page from the cache when every slot of that page is filled, otherwise
            /// loads the page from the delegate and stores it at its absolute position.
            /// </summary>
            public async Task<IEnumerable<IDataObject>> GetDataAsync(string searchTerm, int pageIndex, int entriesPerPage,
                                                                     IReadOnlyCollection<FieldName> fieldNames, CancellationToken? cancellationToken)
            {
                // pageIndex is 1-based, e.g. page 3 with 10 entries starts at index 20.
                var firstIndex = (pageIndex - 1) * entriesPerPage;

                // (Re-)Size internal buffer before using it
                if (_finalLength == null)
                {
                    // Grows the buffer to cover the end of the requested page, e.g. page 3 of 10
                    // needs 30 slots; once the total is known the buffer is never grown again.
                    var requiredLength = firstIndex + entriesPerPage;

                    if (_dataObjects == null)
                    {
                        _dataObjects = new IDataObject[requiredLength];
                    }
                    else if (_dataObjects.Length < requiredLength)
                    {
                        Array.Resize(ref _dataObjects, requiredLength);
                    }
                }

                // Check cache
                var dataObjectsSegment = new ArraySegment<IDataObject>(_dataObjects, firstIndex, Math.Min(entriesPerPage,
                                                                                                           _dataObjects.Length - firstIndex));

                // A page counts as cached only when all its slots are filled; a partly filled page
                // is loaded again in full.
                if (dataObjectsSegment.All(dataObject => dataObject != null))
                {
                    return dataObjectsSegment;
                }

                // Load and save data
                var loadedDataObjects = (await _sourceFunc.Invoke(searchTerm, pageIndex, entriesPerPage, fieldNames,
                                                                  cancellationToken).ConfigureAwait(false))?.ToArray();

                // A null result from the delegate leaves the cache untouched, so the same page is
                // requested again on the next call.
                if (loadedDataObjects == null)
                {
                    return Enumerable.Empty<IDataObject>();
                }

                Array.Copy(loadedDataObjects, 0, _dataObjects, firstIndex, loadedDataObjects.Length);

                // The first short page marks the end of the data: for page 3 of 10 returning 4
                // items the 30-slot buffer shrinks by 6 to 24, and 24 becomes the final length.
                if ((_finalLength == null) && (loadedDataObjects.Length < entriesPerPage))
                {
                    Array.Resize(ref _dataObjects, _dataObjects.Length - (entriesPerPage - loadedDataObjects.Length));
                    _finalLength = _dataObjects.Length;
                }

                // Returns only the slots just loaded, so a short last page yields fewer than
                // entriesPerPage items.
                return new ArraySegment<IDataObject>(_dataObjects, firstIndex, loadedDataObjects.Length);
            }

            /// <inheritdoc />
            public override void ResetCache()
            {
                _dataObjects = null;
                _finalLength = null;
            }

            /// <inheritdoc />
            public override CustomMassDataContextItemSource Clone()
            {
                return new CustomMassDataPageableContextItemSource(_sourceFunc);
            }
        }

        /// <summary>
        /// Source whose delegate returns everything at once; the whole result is cached and is not
        /// paged.
        /// </summary>
        internal class CustomMassDataNonPageableContextItemSource : CustomMassDataContextItemSource
        {
            public CustomMassDataNonPageableContextItemSource(CustomMassDataContextItemSourceDelegate sourceFunc)
            {
                _sourceFunc = sourceFunc;
            }

            // Data caching
            private readonly CustomMassDataContextItemSourceDelegate _sourceFunc;

            private IEnumerable<IDataObject> _dataObjects;

            public override bool Pageable { get { return false; } }

            /// <summary>
            /// Returns the cached result if there is one; otherwise it invokes the delegate once
            /// and keeps its result.
            /// </summary>
            public async Task<IEnumerable<IDataObject>> GetDataAsync(string searchTerm, IReadOnlyCollection<FieldName> fieldNames, CancellationToken? cancellationToken)
            {
                // Check cache
                if (_dataObjects != null)
                {
                    return _dataObjects;
                }

                // Load and save data
                _dataObjects = await _sourceFunc.Invoke(searchTerm, fieldNames, cancellationToken).ConfigureAwait(false);

                // A null result is not cached, since _dataObjects stays null, so the delegate runs
                // again next time; callers get an empty sequence instead of null.
                return _dataObjects ?? Enumerable.Empty<IDataObject>();
            }

            /// <inheritdoc />
            public override void ResetCache()
            {
                _dataObjects = null;
            }

            /// <inheritdoc />
            public override CustomMassDataContextItemSource Clone()
            {
                return new CustomMassDataNonPageableContextItemSource(_sourceFunc);
            }
        }

        /// <summary>
        /// Builder passed to the configurator in SetDataSources; it writes directly into the item's
        /// own source list and exclusion set, so each Add call takes effect on the item right away.
        /// </summary>
        internal class CustomMassDataContextItemSourceBuilder : ICustomMassDataContextItemSourceBuilder
        {
            private readonly List<CustomMassDataContextItemSource> _sources;

            private readonly HashSet<GUID> _excludedGuids;

            /// <summary>
            /// Loader used for GUID-list sources; SetDataSources passes LoadGuidSourceAsync here.
            /// </summary>
            private readonly CustomMassDataContextItemGuidSourceFunc _guidSourceFunc;

            // Construction

            internal CustomMassDataContextItemSourceBuilder(List<CustomMassDataContextItemSource> sources, HashSet<GUID> excludedGuids, CustomMassDataContextItemGuidSourceFunc guidSourceFunc)
            {
                _sources = sources;
                _excludedGuids = excludedGuids;
                _guidSourceFunc = guidSourceFunc;
            }

            // ICustomMassDataContextItemSourceBuilder

            /// <inheritdoc />
            public ICustomMassDataContextItemSourceBuilder AddDataObjects(IEnumerable<GUID> gguids)
            {
                // Wraps the GUIDs in a pageable source whose delegate captures them and forwards
                // every page request to the GUID loader, so the backend query does the paging.
                _sources.Add(new CustomMassDataPageableContextItemSource((searchTerm, pageIndex, entriesPerPage, fieldNames, cancellationToken) => _guidSourceFunc(gguids, searchTerm, pageIndex, entriesPerPage, fieldNames, cancellationToken)));

                return this;
            }

            /// <inheritdoc />
            public ICustomMassDataContextItemSourceBuilder AddDataSource(CustomMassDataContextItemSourceDelegate sourceFunc)
            {
                _sources.Add(new CustomMassDataNonPageableContextItemSource(sourceFunc));

                return this;
            }

            /// <inheritdoc />
            public ICustomMassDataContextItemSourceBuilder AddPageableDataSource(CustomMassDataContextItemPageableSourceDelegate sourceFunc)
            {
                _sources.Add(new CustomMassDataPageableContextItemSource(sourceFunc));

                return this;
            }

            /// <inheritdoc />
            public ICustomMassDataContextItemSourceBuilder AddExcludedDataObjects(IEnumerable<GUID> gguids)
            {
                // Exclusions apply to all sources when results are collected, not only to those
                // added after this call.
                _excludedGuids.AddRange(gguids);

                return this;
            }
        }

        #region Construction

        /// <summary>
        /// CustomMassDataConostructor
        /// </summary>
        /// <param name="backend">The backend to use for access to remote data</param>
        /// <param name="coreDataObjectFactory">The core data object factory to use to construct results</param>
        /// <param name="objectTypeDefinitionRepository">The object type definition repo</param>
        /// <param name="fieldResolverService">The field resolver service to use</param>
        /// <param name="progressTracker">The progress tracker</param>
        /// <param name="dataObjectRepository">The data object repo to use</param>
        public CustomMassDataContextItem(IBackend backend, ICoreDataObjectFactory coreDataObjectFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IFieldResolverService fieldResolverService,
            IDataObjectRepository dataObjectRepository, IProgressTracker progressTracker = null)
            : base(progressTracker)
        {
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _fieldResolverService = fieldResolverService;
            _dataObjectRepository = dataObjectRepository;
        }

        /// <inheritdoc />
        protected override void Initialize()
        {
            // The base initialization runs first, before this method reads Definition.
            base.Initialize();

            // Only a DataObjectMassDataContextItemDefinition sets ObjectType and the summary; with
            // any other definition ObjectType stays null.
            var definition = Definition as DataObjectMassDataContextItemDefinition;

            if (definition != null)
            {
                ObjectType = definition.ObjectType;
                // Gets the update tracker token for this object type from the repository's object
                // type tracker.
                ChangeTrackerToken = _dataObjectRepository.ObjectTypeTracker.GetUpdateTrackerToken(ObjectType.Name);

                // With a known type definition, the summary from the context item definition is
                // applied as an override on it; without one, a hardcoded summary is built, and
                // _objectTypeDefinition stays null, which makes GUID-list sources return nothing.
                if (_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectType, out var objectTypeDefinition))
                {
                    _objectTypeDefinition = objectTypeDefinition;
                    SummaryConfiguration = SummaryConfiguration.CreateWithOverride(_objectTypeDefinition, definition.Summary);
                }
                else
                {
                    SummaryConfiguration = SummaryConfiguration.CreateHardcoded(definition.Summary);
                }
            }
        }

        /// <inheritdoc />
        public void SetDataSources(Action<ICustomMassDataContextItemSourceBuilder> sourceConfigurator)
        {
            // Replaces all sources, but excluded GUIDs are not cleared here, so exclusions added
            // by earlier calls stay in effect.
            _sources.Clear();

            var sourceBuilder = new CustomMassDataContextItemSourceBuilder(_sources, _excludedGuids, LoadGuidSourceAsync);

            sourceConfigurator.Invoke(sourceBuilder);
        }

        /// <summary>
        /// Used by Clone to take over cloned sources and a copy of the exclusion set in place of
        /// whatever the new item had.
        /// </summary>
        private void CopyFromDataSources(IEnumerable<CustomMassDataContextItemSource> sources, IEnumerable<GUID> excludedGuids)
        {
            _sources.Clear();
            _sources.AddRange(sources);

            _excludedGuids.Clear();
            _excludedGuids.AddRange(excludedGuids);
        }

        private void ResetCachedSources()
        {
            foreach (var source in _sources)
            {
                source.ResetCache();
            }
        }

        #endregion

        #region Loading

        /// <inheritdoc />
        public ObjectType ObjectType { get; private set; }

        /// <inheritdoc />
        protected override async Task LoadPagedMassDataAsync(int pageIndex, int entriesPerPage)
        {
            // Cancels any load still running and clears the message before a new token source is
            // created for this load.
            AbortLoading();
            ClearMessage();

            _cancellationTokenSource = new CancellationTokenSource();

            try
            {
                // Converts the 1-based page to an absolute start index across all sources
                // combined, e.g. page 2 with 25 entries starts at 25.
                var firstIndex = (pageIndex - 1) * entriesPerPage;

                var requestedDataObjects =
                    await
                        LoadDataFromSourcesAsync(firstIndex, entriesPerPage, _cancellationTokenSource.Token)
                            .ConfigureAwait(false);

                var dataObjectList = new DataObjectList(requestedDataObjects);

                var massData = _coreDataObjectFactory.CreateCoreMassData(dataObjectList, ObjectType);

                foreach (var coreDataObject in massData.Objects)
                {
                    // Field overrides are set on each newly created core object, since every load
                    // builds new objects.
                    AttachFieldHandlers(coreDataObject);
                }

                UpdatePagedMassData(pageIndex, massData);
                UpdateMessageOnLoadSuccess();
            }
            catch (Exception ex)
            {
                UpdateMessageOnLoadError(ex);
            }
            finally
            {
                // Clearing the source after the load means a later AbortLoading has nothing of
                // this load left to cancel.
                _cancellationTokenSource = null;
            }
        }

        /// <summary>
        /// Running state shared by OnLoaded calls across all sources while one page is collected;
        /// it is passed by ref so the index keeps advancing from source to source.
        /// </summary>
        private struct CustomMassDataLoadState
        {
            public List<IDataObject> dataObjects;
            /// <summary>
            /// Position among non-excluded objects seen so far, counted across all sources.
            /// </summary>
            public int currentIndex;
            public int firstIndex;
            /// <summary>
            /// Inclusive end of the wanted slice, e.g. firstIndex 20 and count 10 give 29.
            /// </summary>
            public int lastIndex;
            public CustomMassDataContextItem search;
        }

        /// <summary>
        /// Adds the objects that fall inside the wanted slice and advances the position for each
        /// non-excluded object; numItemsOnResult counts every object received, excluded ones too.
        /// </summary>
        private void OnLoaded(IEnumerable<IDataObject> resultDataObjects, out int numItemsOnResult, ref CustomMassDataLoadState state)
        {
            numItemsOnResult = 0;

            foreach (var dataObject in resultDataObjects)
            {
                if (!_excludedGuids.Contains(dataObject.GGUID))
                {
                    if ((state.currentIndex >= state.firstIndex) && (state.currentIndex <= state.lastIndex))
                    {
                        state.dataObjects.Add(dataObject);
                    }

                    state.currentIndex++;
                }

                // Excluded objects still count here so that the caller can tell whether the source
                // returned a full page.
                numItemsOnResult++;
            }
        }

        /// <summary>
        /// Walks sources in order and treats their results as one concatenated list with exclusions
        /// removed, keeping only positions firstIndex through firstIndex+requestedCount-1.
        /// </summary>
        private async Task<IEnumerable<IDataObject>> LoadDataFromSourcesAsync(int firstIndex, int requestedCount, CancellationToken? cancellationToken)
        {
            var loadState = new CustomMassDataLoadState
            {
                search = this,
                firstIndex = firstIndex,
                dataObjects = new List<IDataObject>(),
                currentIndex = 0,
                lastIndex = (firstIndex + requestedCount) - 1
            };

            // Fields are resolved once per load and passed to every source.
            var fieldNamesToLoad = ResolveFieldsToLoad(_fieldResolverService, ObjectType);

            foreach (var source in _sources)
            {
                // Stops once the slice is full, so later sources are not read.
                if (loadState.currentIndex > loadState.lastIndex)
                {
                    break;
                }

                // A non-pageable source is read whole; all of its objects move the position even
                // when most fall outside the slice.
                if (source is CustomMassDataNonPageableContextItemSource nonPageableSource)
                {
                    var dataObjects = await nonPageableSource.GetDataAsync(SearchTerm, fieldNamesToLoad, cancellationToken).ConfigureAwait(false);
                    OnLoaded(dataObjects, out _, ref loadState);
                    continue;
                }

                if (source is CustomMassDataPageableContextItemSource pageableSource)
                {
                    // Reads a pageable source page by page with the item's PageSize, not the
                    // requested count, from its first page each time; the cache in the source
                    // keeps repeated reads cheap.
                    for (var pageIndex = 1; ; pageIndex++)
                    {
                        var dataObjects = await pageableSource.GetDataAsync(SearchTerm, pageIndex, PageSize, fieldNamesToLoad, cancellationToken).ConfigureAwait(false);
                        OnLoaded(dataObjects, out var numItemsOnResult, ref loadState);

                        // A page whose raw size differs from PageSize marks the end of that
                        // source, e.g. pages of 25, 25 and 7 stop after the third; a full slice
                        // also ends the loop.
                        if (loadState.currentIndex > loadState.lastIndex || numItemsOnResult != PageSize)
                        {
                            break;
                        }
                    }

                    continue;
                }
            }

            return loadState.dataObjects;
        }

        /// <summary>
        /// Loads a page of objects whose GUID is in the given set by building a GUID "In" query
        /// over all accessible teams and letting the backend page it.
        /// </summary>
        private async Task<IEnumerable<IDataObject>> LoadGuidSourceAsync(IEnumerable<GUID> gguids, string searchTerm, int pageIndex, int entriesPerPage, IReadOnlyCollection<FieldName> fieldNames, CancellationToken? cancellationToken)
        {
            if (_objectTypeDefinition == null)
            {
                // We can't create a valid query from hardcoded definitions for backends like AML as they require
                // a valid query object to be provided
                return Enumerable.Empty<IDataObject>();
            }

            var query = new Query
            {
                Filter = new GuidsComparisonFilter(FieldNames.Gguid, ComparisonOperator.In, gguids),
                TeamFilter = TeamFilter.CreateAllAccessible(ObjectType.Name)
            };

            // The parent context may rewrite the query; the processor's OnUnload is called right
            // after its processed query is taken.
            var queryProcessor = ParentContext?.CreateQueryProcessor(query, _objectTypeDefinition);

            if (queryProcessor != null)
            {
                query = queryProcessor.ProcessedQuery;
                queryProcessor.OnUnload();
            }

            // No smart tags are passed; the search term, page and field list go straight to the
            // backend.
            var dataObjectList = await _backend.GetDataObjectList(ObjectType.Name, query, searchTerm, null as IReadOnlyCollection<SmartTag>,
                                                                  pageIndex, entriesPerPage, fieldNames, false, false,
                                                                  cancellationToken).ConfigureAwait(false);

            var dataObjects = dataObjectList?.Objects;

            // A null list or null object collection from the backend becomes an empty result.
            return dataObjects ?? Enumerable.Empty<IDataObject>();
        }

        /// <inheritdoc />
        protected override Task ReloadMassDataAsync()
        {
            // Source caches are cleared first so that the base reload fetches fresh data.
            ResetCachedSources();

            return base.ReloadMassDataAsync();
        }

        #endregion

        #region Aborting

        /// <inheritdoc />
        public override void AbortLoading()
        {
            // Cancels the token of the load in progress, if any, before the base abort logic runs.
            _cancellationTokenSource?.Cancel();

            base.AbortLoading();
        }

        #endregion

        #region Search

        /// <inheritdoc />
        protected override Task<IReadOnlyCollection<ColumnConfiguration>> GetColumnConfigurationsAsync()
        {
            // Without a type definition, null display columns are passed to
            // CreateColumnConfigurations.
            return Task.FromResult(CreateColumnConfigurations(_objectTypeDefinition?.DefaultViewDisplayColumns));
        }

        /// <inheritdoc />
        protected override ColumnConfiguration CreateColumnConfiguration(FieldName fieldName, int? width = null)
        {
            // The caption falls back to the field name when there is no definition or its display
            // name is empty; the database flag defaults to false then.
            var fieldDefinition = GetFieldDefinition(_objectTypeDefinition, fieldName);

            return new ColumnConfiguration(string.IsNullOrEmpty(fieldDefinition?.DisplayName)
                                               ? fieldName
                                               : fieldDefinition.DisplayName,
                                           fieldName,
                                           fieldDefinition?.IsDatabaseField ?? false,
                                           width);
        }

        /// <inheritdoc />
        public string SearchTerm
        {
            get { return _searchTerm; }
            // Setting the term raises SearchCriteriaChanged even when the value is unchanged.
            private set
            {
                _searchTerm = value;
                SearchCriteriaChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <inheritdoc />
        public bool TagSearchAvailable => false;

        /// <inheritdoc />
        public IReadOnlyCollection<ICoreSmartTag> SearchedTags { get; } = new ICoreSmartTag[0];

        /// <inheritdoc />
        public event EventHandler SearchCriteriaChanged;

        /// <inheritdoc />
        public async Task ExecuteSearchAsync(string searchTerm)
        {
            // The term is set before Reset so that the following load uses it and its message
            // logic sees it.
            SearchTerm = searchTerm;
            Reset();

            await LoadAsync().ConfigureAwait(false);
        }

        /// <inheritdoc />
        public Task ExecuteSearchAsync(string searchTerm, IEnumerable<ICoreSmartTag> tags)
        {
            // Tag search is not supported here, which matches TagSearchAvailable being false.
            throw new NotSupportedException();
        }


        /// <inheritdoc />
        public void ClearSearch()
        {
            // Clears the term and resets, but unlike ExecuteSearchAsync it does not start a load.
            SearchTerm = string.Empty;
            Reset();
        }

        #endregion

        #region Message

        private void ClearMessage()
        {
            Message = MassDataMessage.None;
        }

        private void UpdateMessageOnLoadError(Exception exception)
        {
            // A missing connection counts as "offline not supported" only during a search; every
            // other exception leaves the message cleared by the load.
            if ((exception is OfflineNotSupportedException) ||
                (exception is NoConnectionException && !string.IsNullOrEmpty(SearchTerm)))
            {
                Message = MassDataMessage.OfflineNotSupported;
            }
        }

        /// <seealso cref="GenericPageableMassDataContextItemBase.UpdatePagedMassData"/>
        public void UpdateMessageOnLoadSuccess()
        {
            // The no-results message is shown only for a non-empty search term, an empty result,
            // and when no other message text is already set.
            if (!string.IsNullOrEmpty(SearchTerm))
            {
                if (string.IsNullOrEmpty(Message?.Text) && !MassData.Objects.Any())
                {
                    Message = new MassDataMessage(MassDataMessageType.Plain, Strings.SearchNoResultsForTerm + " " + SearchTerm);
                }
            }
        }

        #endregion

        #region Override field functionality

        /// <inheritdoc />
        public void OverrideField(FieldName fieldName, FieldType fieldType, IFieldHandler fieldHandler)
        {
            // The dictionary is created on first use; overriding the same field again replaces its
            // earlier entry.
            if (_fieldHandlers == null)
            {
                _fieldHandlers = new Dictionary<FieldName, CustomMassDataFieldHandlerEntry>();
            }

            _fieldHandlers[fieldName] = new CustomMassDataFieldHandlerEntry(fieldName, fieldType, fieldHandler);
        }

        /// <summary>
        /// Does nothing when no field was overridden.
        /// </summary>
        private void AttachFieldHandlers(ICoreDataObject coreDataObject)
        {
            if (_fieldHandlers == null)
            {
                return;
            }

            foreach (var entry in _fieldHandlers.Values)
            {
                entry.Attach(coreDataObject);
            }
        }

        #endregion

        #region Reset functionality

        /// <inheritdoc />
        public override void Reset()
        {
            // Caches are cleared before the base reset so that any data loaded afterwards comes
            // from the sources again.
            ResetCachedSources();

            ClearMessage();

            base.Reset();
        }

        /// <inheritdoc />
        public IContextItem Clone()
        {
            // The clone is built without a progress tracker, since none is passed.
            var clonedContextItem = new CustomMassDataContextItem(_backend, _coreDataObjectFactory, _objectTypeDefinitionRepository, _fieldResolverService, _dataObjectRepository);

            clonedContextItem.Initialize(Definition);
            clonedContextItem.PageSize = PageSize;
            clonedContextItem.Caption = Caption;
            // Search term and message are copied, so the clone starts out showing the same search
            // state.
            clonedContextItem.SearchTerm = SearchTerm;
            clonedContextItem.Message = Message;
            // Each source is cloned with an empty cache while the delegates are shared; the
            // exclusion set is copied, not shared.
            clonedContextItem.CopyFromDataSources(_sources.Select(source => source.Clone()), _excludedGuids);

            // Copy field overriding functionality
            if (_fieldHandlers != null)
            {
                // Overrides are replayed through OverrideField on the clone, so both items hold
                // the same handler objects.
                foreach (var entry in _fieldHandlers.Values)
                {
                    entry.CopyTo(clonedContextItem);
                }
            }

            return clonedContextItem;
        }

        /// <summary>
        /// Holds one field override so that it can be applied to core objects after each load and
        /// replayed onto a clone.
        /// </summary>
        private class CustomMassDataFieldHandlerEntry
        {
            private readonly FieldName _fieldName;
            private readonly FieldType _fieldType;
            private readonly IFieldHandler _fieldHandler;

            public CustomMassDataFieldHandlerEntry(FieldName fieldName, FieldType fieldType,
                                                   IFieldHandler fieldHandler)
            {
                _fieldName = fieldName;
                _fieldType = fieldType;
                _fieldHandler = fieldHandler;
            }

            internal void Attach(ICoreDataObject coreDataObject)
            {
                coreDataObject.SetCustomFieldHandler(_fieldName, _fieldType, _fieldHandler);
            }

            internal void CopyTo(ICustomMassDataContextItem customMassDataContextItem)
            {
                customMassDataContextItem.OverrideField(_fieldName, _fieldType,
                                                        _fieldHandler);
            }
        }

        #endregion

        #region Fields

        
        /// <summary>
        /// Backend used by LoadGuidSourceAsync to run the GUID queries.
        /// </summary>
        private readonly IBackend _backend;

        private readonly ICoreDataObjectFactory _coreDataObjectFactory;

        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        private readonly IFieldResolverService _fieldResolverService;

        private readonly IDataObjectRepository _dataObjectRepository;

        /// <summary>
        /// Ordered sources; their order sets the order of the combined result.
        /// </summary>
        private readonly List<CustomMassDataContextItemSource> _sources = new List<CustomMassDataContextItemSource>();

        /// <summary>
        /// GUIDs left out of every result; they are skipped without taking up a position.
        /// </summary>
        private readonly HashSet<GUID> _excludedGuids = new HashSet<GUID>();

        /// <summary>
        /// Null when the object type has no repository definition; this turns off GUID sources and
        /// display column defaults.
        /// </summary>
        private IObjectTypeDefinition _objectTypeDefinition;

        /// <summary>
        /// Non-null only while LoadPagedMassDataAsync runs.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        private string _searchTerm = string.Empty;

        /// <summary>
        /// Null until the first OverrideField call.
        /// </summary>
        private IDictionary<FieldName, CustomMassDataFieldHandlerEntry> _fieldHandlers;

        #endregion
    }
}
