/*
 * Base for context items that hold a list of data objects. Subclasses fetch the objects in
 * LoadMassDataAsync and publish them through ReplaceMassData or AppendMassData, and each publish
 * raises MassDataChanged. A query is kept locally until InitializeQueryAsync builds a query
 * processor from the parent context. From then on, query edits go to that processor, and its
 * QueryChanged event raises ChangeDetected and, once loaded, starts a reload. CheckForChangesAsync
 * polls the change tracker token and reloads the same way, and the token is updated after every
 * reload. The column configurations set up by InitializeColumnsAsync also decide which fields are
 * requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Context.Processor;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Data.Tagging;
using DorvaLin.Core.Base.Resource.Strings;
using LorleRix.DomainEntity;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Tagging;


namespace DorvaLin.Core.Framework.Context.Item
{
    public abstract class MassDataContextItem : ContextItem, IMassDataContextItem
    {
        /// <summary>
        /// Only one of these two fields is in use at a time. Before InitializeQueryAsync succeeds,
        /// the query lives in _unprocessedQuery. Afterwards _queryProcessor owns it and
        /// _unprocessedQuery is cleared.
        /// </summary>
        private IQueryProcessor _queryProcessor;
        private Query _unprocessedQuery;

        protected abstract Task LoadMassDataAsync();

        /// <summary>
        /// Stays false until LoadAsync or ReloadAsync runs, and Reset sets it back to false. Query
        /// or change notifications only trigger a reload while it is true.
        /// </summary>
        public bool Loaded { get; private set; }

        // Set within `ReplaceMassData` or `AppendMassData`
        public virtual ICoreMassData MassData { get; private set; }

        /// <summary>
        /// When this is null, CheckForChangesAsync never reports a change and ReloadAsync skips the
        /// token update.
        /// </summary>
        protected VelreRa.Util.IVersionTrackerToken ChangeTrackerToken { get; set; }

        private string _caption = Strings.ListCaption;
        public string Caption
        {
            get => _caption;
            set
            {
                _caption = value;
                CaptionChanged?.Invoke(this, null);
            }
        }
        public event EventHandler CaptionChanged;

        private MassDataMessage _message = MassDataMessage.None;
        public MassDataMessage Message
        {
            get => _message;
            protected set
            {
                // Listeners fire only when a different instance is assigned, so setting the same
                // message again is silent.
                if (ReferenceEquals(_message, value)) return;

                _message = value;
                MessageChanged?.Invoke(this, null);
            }
        }
        public event EventHandler MessageChanged;

        /// <summary>
        /// Together with ColumnConfigurations, this feeds ResolveFieldsToLoad. Until
        /// InitializeColumnsAsync runs, the column list is empty rather than null.
        /// </summary>
        public SummaryConfiguration SummaryConfiguration { get; protected set; } = SummaryConfiguration.Fallback;
        public IReadOnlyList<ColumnConfiguration> ColumnConfigurations { get; private set; } = Array.Empty<ColumnConfiguration>();

        protected MassDataContextItem(IProgressTracker progressTracker = null) : base(progressTracker)
        { }

        protected override Task LoadInitialAsync()
        {
            // Do nothing
            return Task.FromResult(true);
        }

        /// <summary>
        /// Loaded is set before the load starts. A query change that arrives while this load is
        /// running therefore already leads to a reload.
        /// </summary>
        public sealed override async Task LoadAsync()
        {
            // Everything should be loaded already
            Loaded = true;

            // Do not cancel since no UI is waiting for this process to finish
            await ProgressTracker.ExecuteAsync(async () => { await LoadMassDataAsync(); });
        }

        public sealed override async Task ReloadAsync()
        {
            // This is set for the same reason as in LoadAsync. It also puts the item back into the
            // loaded state after Reset.
            Loaded = true;

            // Swallowing the cancellation ensures the token update below still runs after an
            // aborted reload.
            try
            {
                // Do not cancel since no UI is waiting for this process to finish
                await ProgressTracker.ExecuteAsync(async () => { await ReloadMassDataAsync(); });
            }
            // If the reload operation has been canceled because `Reset` has been called...
            catch (RequestCanceledException)
            {
                // ...we leave the `catch` block and set the change token to the current version
            }

            // Update the change detection token to the version that we have just loaded...
            ChangeTrackerToken?.Update();
        }

        // There are cases in which we want to have differing implementations of
        // `LoadMassDataAsync` and `ReloadMassDataAsync`, e.g. online lists that are triggered
        // from catalog pages to fill the catalog page calendar. In these cases, the underlying
        // user action should only be triggered once, and the reload should execute the same
        // user action, but one with a different (smaller) period.
        protected virtual Task ReloadMassDataAsync()
            => LoadMassDataAsync();

        /// <summary>
        /// With configured columns, only the fields for those columns are resolved as table fields.
        /// Otherwise the service picks the default list fields for the object type.
        /// </summary>
        protected IReadOnlyCollection<FieldName> ResolveFieldsToLoad(IFieldResolverService fieldResolverService, ObjectType objectType)
        {
            // If `ColumnConfigurations` has already been initialized, we use those columns as the fields to load...
            return ColumnConfigurations?.Any() == true
                ? fieldResolverService.ResolveFieldsForTable(objectType, SummaryConfiguration,
                                                             ColumnConfigurations.Select(column => column.FieldName))
                : fieldResolverService.ResolveFieldsForList(objectType, SummaryConfiguration);
        }

        protected IReadOnlyCollection<SmartTag> CreateBackendTags(IEnumerable<ICoreSmartTag> coreTags)
            => coreTags.Select(tag => tag.AsBackendTag()).ToArray();

        /// <summary>
        /// Reads from whichever side currently owns the query, the processor or the local field.
        /// </summary>
        protected Query GetQuery() => _queryProcessor == null ? _unprocessedQuery : _queryProcessor.ProcessedQuery;

        /// <summary>
        /// Before initialization the query is only stored locally. It is later handed to the
        /// processor in InitializeQueryAsync.
        /// </summary>
        protected void UpdateQuery(Query query)
        {
            if (_queryProcessor != null)
                _queryProcessor.ReplaceQuery(query);
            else
                _unprocessedQuery = query;
        }

        /// <summary>
        /// Does nothing unless the definition is a MassDataContextItemDefinition, a parent context
        /// exists and an object type definition is given. It also does nothing on a second call,
        /// because the processor check below prevents a second processor or duplicate event
        /// subscriptions.
        /// </summary>
        protected async Task InitializeQueryAsync(IObjectTypeDefinition objectTypeDefinition)
        {
            if (Definition is MassDataContextItemDefinition definition &&
                ParentContext != null &&
                objectTypeDefinition != null)
            {
                if (_queryProcessor == null)
                {
                    // A query set earlier through UpdateQuery takes precedence over the query from
                    // the definition. Both may be null, and the processor is then created with a
                    // null query.
                    var query = _unprocessedQuery ?? definition.Query?.ToBackendQuery();
                    _queryProcessor = CreateQueryProcessor(query, objectTypeDefinition);
                    _unprocessedQuery = null;

                    await _queryProcessor.LoadAsync();

                    // The handler is attached only after LoadAsync finishes, so changes made
                    // during the processor's own load do not trigger a reload.
                    _queryProcessor.QueryChanged += OnQueryChanged;
                }
            }
        }

        protected IQueryProcessor CreateQueryProcessor(Query query, IObjectTypeDefinition objectTypeDefinition)
            => ParentContext.CreateQueryProcessor(query, objectTypeDefinition);

        /// <summary>
        /// Every change is reported to ChangeDetected listeners. The reload is started without
        /// being awaited, because this handler returns void.
        /// </summary>
        protected virtual void OnQueryChanged(IQueryProcessor queryProcessor)
        {
            NotifyChangeDetected();

            if (Loaded)
                ReloadAsync().Forget();
        }

        /// <summary>
        /// This reverses InitializeQueryAsync. It detaches the handler before unloading the
        /// processor, so the discarded processor can no longer trigger reloads.
        /// </summary>
        private void UnloadQuery()
        {
            if (_queryProcessor == null) return;

            _queryProcessor.QueryChanged -= OnQueryChanged;
            _queryProcessor.OnUnload();
            _queryProcessor = null;
        }

        public event ContextItemChangeDetectedEventHandler ChangeDetected;

        public async Task CheckForChangesAsync()
        {
            // The check short-circuits, so a missing token means no check is made and nothing
            // happens.
            if (ChangeTrackerToken != null && ChangeTrackerToken.HasChanges(true))
            {
                NotifyChangeDetected();

                if (Loaded)
                    await ReloadAsync();
            }
        }

        protected void NotifyChangeDetected()
        {
            ChangeDetected?.Invoke(this);
        }

        public event MassDataChangedEventHandler MassDataChanged;

        protected internal void ReplaceMassData(ICoreMassData newMassData)
        {
            MassData = newMassData;

            // An empty or missing object list is reported as a reset rather than a replace.
            if ((MassData?.Objects == null) || !MassData.Objects.Any())
                NotifyMassDataChanged(MassDataChangedEventArgs.CreateReset());
            else
                NotifyMassDataChanged(MassDataChangedEventArgs.CreateReplace(newMassData));
        }

        internal void AppendMassData(ICoreMassData massDataToAppend)
        {
            // Appending nothing leaves MassData unchanged and raises no event.
            if ((massDataToAppend?.Objects == null) || !massDataToAppend.Objects.Any())
                return;

            // When the current list is empty, the appended data simply becomes the new list and
            // listeners get a replace event.
            if ((MassData?.Objects == null) || !MassData.Objects.Any())
            {
                MassData = massDataToAppend;
                NotifyMassDataChanged(MassDataChangedEventArgs.CreateReplace(massDataToAppend));
            }
            else
            {
                // Union drops duplicates using default equality. For example, current {A, B} plus
                // appended {B, C} gives MassData {A, B, C}, while the append event carries only
                // {B, C}.
                var combinedObjects = MassData.Objects.Union(massDataToAppend.Objects);
                MassData = new CoreMassData(combinedObjects);
                NotifyMassDataChanged(MassDataChangedEventArgs.CreateAppend(massDataToAppend));
            }
        }

        private void NotifyMassDataChanged(MassDataChangedEventArgs eventArgs)
        {
            MassDataChanged?.Invoke(this, eventArgs);
        }

        // Set within the `SelectDataObjectAsync` method (see below)
        public virtual ICoreDataObject SelectedDataObject { get; private set; }

        /// <summary>
        /// The base version only stores the object. Overrides may add loading, and null is accepted
        /// as is.
        /// </summary>
        public virtual Task SelectDataObjectAsync(ICoreDataObject dataObject)
        {
            SelectedDataObject = dataObject;
            return Task.FromResult(true);
        }

        public virtual void ResetDataObjectSelection()
        {
            SelectedDataObject = null;
        }

        // You must call this method if you are implementing an online list.
        // See `IOnlineMassDataContextItem` for further information
        public async Task InitializeColumnsAsync()
        {
            // Columns declared in the definition take priority. Columns for which
            // CreateColumnConfiguration returns null are left out.
            if (Definition is MassDataContextItemDefinition itemDefinition &&
                itemDefinition.Table?.Columns != null &&
                itemDefinition.Table.Columns.Any())
            {
                ColumnConfigurations = itemDefinition.Table.Columns
                                                     .Select(column => CreateColumnConfiguration(column))
                                                     .Where(column => column != null)
                                                     .ToArray();
            }
            else
            {
                var columnConfigurations = await GetColumnConfigurationsAsync();
                // A null result from an override becomes an empty list, so ColumnConfigurations is
                // never null.
                ColumnConfigurations = columnConfigurations?.ToArray() ?? Array.Empty<ColumnConfiguration>();
            }
        }

        // You must override this method if you want to create online list which are able to initialize their
        // columns themselves
        protected virtual Task<IReadOnlyCollection<ColumnConfiguration>> GetColumnConfigurationsAsync()
            => Task.FromResult<IReadOnlyCollection<ColumnConfiguration>>(Array.Empty<ColumnConfiguration>());

        protected IReadOnlyCollection<ColumnConfiguration> CreateColumnConfigurations(
            IEnumerable<DisplayColumn> displayColumns)
        {
            return displayColumns == null
                       ? Array.Empty<ColumnConfiguration>()
                       : displayColumns.Select(column => CreateColumnConfiguration(column.Field, column.Width))
                                       .Where(column => column != null)
                                       .ToArray();
        }

        /// <summary>
        /// The field name serves as both the column identifier and the field, and the third
        /// argument is false. Overrides may return null to drop a column.
        /// </summary>
        protected virtual ColumnConfiguration CreateColumnConfiguration(FieldName fieldName, int? width = null)
            => new ColumnConfiguration((string)fieldName, fieldName, false, width);

        protected IFieldDefinition GetFieldDefinition(IObjectTypeDefinition objectTypeDefinition,
                                                      FieldName fieldName)
        {
            // Returns null when there is no object type definition or the field is unknown. The
            // caller must handle that null.
            return objectTypeDefinition != null &&
                   objectTypeDefinition.Fields.TryGetValue(fieldName, out var field)
                       ? field
                       : null;
        }

        /// <summary>
        /// Loading is aborted before Loaded is cleared. A reload cancelled this way ends in
        /// ReloadAsync's catch block.
        /// </summary>
        public virtual void Reset()
        {
            AbortLoading();
            Loaded = false;

            // Listeners receive a reset event whenever the new CoreMassData holds no objects.
            ReplaceMassData(new CoreMassData());
        }

        /// <summary>
        /// The query processor is released before the base unload runs.
        /// </summary>
        protected override void OnUnload()
        {
            UnloadQuery();
            base.OnUnload();
        }
    }
}
