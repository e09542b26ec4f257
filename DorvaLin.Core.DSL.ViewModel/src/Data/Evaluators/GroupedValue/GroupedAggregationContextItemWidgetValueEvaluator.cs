/*
 * Supplies one context item's grouped and ungrouped aggregations to the base evaluator, which
 * loads the groups first and loads the combined group only when the options ask for it or when
 * group loading fails. The item's change event is hooked on the first value request and released
 * on unload, so each change makes the widget evaluate again.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data.Aggregation;
using DorvaLin.Core.Framework.Data.QueryFilter;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue
{
    public class GroupedAggregationContextItemWidgetValueEvaluator : GroupedContextItemWidgetValueEvaluatorBase
    {
        private readonly IContextItemWithGroupedAggregation _contextItem;

        public GroupedAggregationContextItemWidgetValueEvaluator(IQueryFilterFactory queryFilterFactory, IContextItemWithGroupedAggregation contextItem, GroupedContextItemWidgetValueEvaluatorOptionsFactory optionsFactory)
            : base(queryFilterFactory, optionsFactory)
        {
            _contextItem = contextItem;
        }

        protected override void RegisterToChanges()
        {
            _contextItem.ChangeDetected += OnContextItemChanged;
        }

        protected override void UnregisterFromChanges()
        {
            _contextItem.ChangeDetected -= OnContextItemChanged;
        }

        protected override async Task<ICoreGroupedAggregation> LoadGroupsAsync(CancellationToken cancellationToken)
        {
            return await _contextItem.AggregateGroupedAsync(cancellationToken);
        }

        protected override async Task<ICoreUngroupedAggregation> LoadAllGroupAsync(CancellationToken cancellationToken)
        {
            return await _contextItem.AggregateUngroupedAsync(cancellationToken);
        }

        protected override IMassDataContextItem CloneContextItem()
        {
            // Clones the source item, not the aggregating item itself. If the source isn't
            // cloneable, or the clone isn't mass data, this returns null and the base then offers
            // no drill-down items.
            return (_contextItem.SourceContextItem as ICloneableContextItem)?.Clone() as IMassDataContextItem;
        }
    }
}
