/*
 * Computes aggregations for a context item by forwarding them to a separate mass-data source item
 * that it depends on. Initialize takes the source item's name from the definition, and
 * InitializeDependencies then resolves that item and gets an update tracker token for its object
 * type. CheckForChangesAsync polls that token and raises ChangeDetected. Both aggregate methods
 * check the definition and the resolved source, then pass field, function and grouping on to the
 * source item.
 */
namespace DorvaLin.Core.DSL.ViewModel.Context.Item
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using VelreRa.Util;
    using DorvaLin.Core.DSL.Model.Context.Item;
    using DorvaLin.Core.DSL.Model.Data;
    using DorvaLin.Core.Framework.Common.Progress;
    using DorvaLin.Core.Framework.Context.Item;
    using DorvaLin.Core.Framework.Data;
    using DorvaLin.Core.Framework.Data.Aggregation;

    public abstract class AggregationContextItem : ContextItem, IContextItemWithAggregation, IContextItemWithDependency
    {
        private readonly IDataObjectRepository _dataObjectRepository;
        /// <summary>
        /// Stays Primary unless Initialize finds an AggregationContextItemDefinition, so Initialize
        /// must run before InitializeDependencies for a named source to be requested.
        /// </summary>
        private ContextItemReference _sourceContextItemReference = ContextItemReference.Primary;
        /// <summary>
        /// Stays null until a source item is resolved, and CheckForChangesAsync reports nothing
        /// while it is null.
        /// </summary>
        private IVersionTrackerToken _changeTrackerToken;

        protected AggregationContextItem(IDataObjectRepository dataObjectRepository) 
           : base(progressTracker: null)
        {
            this._dataObjectRepository = dataObjectRepository;
        }

        public IMassDataContextItemWithAggregation SourceContextItem { get; private set; }

        public ObjectType ObjectType => this.SourceContextItem?.ObjectType;

        /// <summary>
        /// Once the source is set, no further dependency is requested; until then the one stored
        /// reference is reported so it can be supplied.
        /// </summary>
        public ContextItemReferences RequiredContextItemDependencies => this.SourceContextItem != null
            ? ContextItemReferences.None
            : ContextItemReferences.Single(this._sourceContextItemReference);

        public event ContextItemChangeDetectedEventHandler ChangeDetected;

        protected override void Initialize()
        {
            base.Initialize();

            if (this.Definition is AggregationContextItemDefinition definition)
            {
                this._sourceContextItemReference = ContextItemReference.CreateNamed(definition.SourceContextItemName);
            }
        }

        public void InitializeDependencies(IContextItemDependencies dependencies)
        {
            if (dependencies.TryGet(this._sourceContextItemReference, out IMassDataContextItemWithAggregation sourceContextItem))
            {
                this.SourceContextItem = sourceContextItem;
                // ObjectType reads from the source just assigned; if TryGet fails, both the source
                // and the token stay null.
                this._changeTrackerToken = this._dataObjectRepository.ObjectTypeTracker.GetUpdateTrackerToken(this.ObjectType.Name);
            }
        }

        /// <summary>
        /// Nothing is cached locally, because results are produced on demand by the aggregate
        /// methods.
        /// </summary>
        protected override Task LoadInitialAsync()
        {
            return Task.CompletedTask;
        }

        public override Task LoadAsync()
        {
            return Task.CompletedTask;
        }

        public Task CheckForChangesAsync()
        {
            // ChangeDetected fires only when a token exists and reports changes.
            if (this._changeTrackerToken != null && this._changeTrackerToken.HasChanges(updateVersionAutomatically: true))
            {
                this.ChangeDetected?.Invoke(this);
            }

            return Task.CompletedTask;
        }

        public async Task<ICoreGroupedAggregation> AggregateGroupedAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // A missing source or a definition of another type is rejected before any call to the
            // source.
            if (this.SourceContextItem == null || !(this.Definition is AggregationContextItemDefinition definition))
            {
                throw new ContextItemLoadingException("Invalid grouped aggregation configuration.");
            }

            // A null or default granularity is allowed; any other value throws.
            if (definition.Granularity.HasValue && definition.Granularity.Value != default(AggregationDateGroupingGranularity))
            {
                throw new ContextItemLoadingException("Aggregation with granularity are not supported.");
            }

            // A non-empty Groups collection is used ahead of GroupByFieldName; a null or empty one
            // falls back to grouping by that single field.
            if (definition.Groups != null && definition.Groups.Any())
            {
                return await this.SourceContextItem.LoadGroupedAggregationAsync(definition.FieldName, definition.Function, definition.Groups, cancellationToken);
            }

            return await this.SourceContextItem.LoadGroupedAggregationAsync(definition.FieldName, definition.Function, definition.GroupByFieldName, cancellationToken);
        }

        public async Task<ICoreUngroupedAggregation> AggregateUngroupedAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            if (this.SourceContextItem == null || !(this.Definition is AggregationContextItemDefinition definition))
            {
                throw new ContextItemLoadingException("Invalid ungrouped aggregation configuration.");
            }

            return await this.SourceContextItem.LoadAggregationAsync(definition.FieldName, definition.Function, cancellationToken);
        }

        /// <summary>
        /// Adds only the grouped-aggregation interface; all behaviour is inherited.
        /// </summary>
        public class GroupedAggregationContextItem : AggregationContextItem, IContextItemWithGroupedAggregation
        {
            public GroupedAggregationContextItem(IDataObjectRepository dataObjectRepository) 
                : base(dataObjectRepository)
            {
            }
        }

        /// <summary>
        /// Adds only the ungrouped-aggregation interface; all behaviour is inherited.
        /// </summary>
        public class UngroupedAggregationContextItem : AggregationContextItem, IContextItemWithUngroupedAggregation
        {
            public UngroupedAggregationContextItem(IDataObjectRepository dataObjectRepository)
                : base(dataObjectRepository)
            {
            }
        }
    }
}
