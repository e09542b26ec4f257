/*
 * Supplies grouped widget values from a mass-data context item by asking it for an aggregate of
 * one field, both over all data and split by a grouping field. These overrides bind the inherited
 * evaluator's hooks to the stored context item: change subscription, the two aggregation loads and
 * cloning. When the item also has a data object source, its validity gates both loads and its
 * replacement counts as a value change.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue.GroupColors;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data.Aggregation;
using DorvaLin.Core.Framework.Data.QueryFilter;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue
{
    public class GroupedMassDataContextItemWidgetValueEvaluator : GroupedContextItemWidgetValueEvaluatorBase
    {
        /// <summary>
        /// Source of aggregation queries and change events; it and the three field settings below
        /// are fixed at construction and reused by every load.
        /// </summary>
        private readonly IMassDataContextItemWithAggregation _contextItem;
        private readonly FieldName _aggregationFieldName;
        private readonly AggregationFunction _function;
        private readonly FieldName _groupFieldName;

        public GroupedMassDataContextItemWidgetValueEvaluator(
            IQueryFilterFactory queryFilterFactory,
            IMassDataContextItemWithAggregation contextItem,
            FieldName aggregationFieldName,
            AggregationFunction function,
            FieldName groupFieldName,
            GroupedContextItemWidgetValueEvaluatorOptionsFactory optionsFactory)
            : base(queryFilterFactory, optionsFactory)
        {
            _contextItem = contextItem;
            _aggregationFieldName = aggregationFieldName;
            _function = function;
            _groupFieldName = groupFieldName;
        }

        /// <summary>
        /// Routes the item's change events to the inherited handler and, only when the item has a
        /// data object source, raises a value change on each source swap so the shown values
        /// refresh.
        /// </summary>
        protected override void RegisterToChanges()
        {
            _contextItem.ChangeDetected += OnContextItemChanged;

            if ((object)_contextItem is IContextItemWithDataObjectSource contextItemWithDataSource)
            {
                contextItemWithDataSource.SourceReplaced += OnSourceReplaced;
            }
        }

        /// <summary>
        /// Must remove exactly the handlers added in RegisterToChanges; a leftover subscription
        /// keeps the context item pointing at this evaluator and still raising its changes.
        /// </summary>
        protected override void UnregisterFromChanges()
        {
            _contextItem.ChangeDetected -= OnContextItemChanged;

            if ((object)_contextItem is IContextItemWithDataObjectSource contextItemWithDataSource)
            {
                contextItemWithDataSource.SourceReplaced -= OnSourceReplaced;
            }
        }

        private void OnSourceReplaced(object sender, System.EventArgs eventArgs)
        {
            RaiseValueChanged();
        }

        protected override async Task<ICoreUngroupedAggregation> LoadAllGroupAsync(CancellationToken cancellationToken)
        {
            // With an invalid data source the method returns null without querying.
            if (_contextItem is IContextItemWithDataObjectSource { SourceValid: false })
            {
                return null;
            }

            return await _contextItem.LoadAggregationAsync(_aggregationFieldName, _function, cancellationToken);
        }

        protected override async Task<ICoreGroupedAggregation> LoadGroupsAsync(CancellationToken cancellationToken)
        {
            if (_contextItem is IContextItemWithDataObjectSource { SourceValid: false })
            {
                return null;
            }

            // Uses the same field and function as the ungrouped load, adding only the group field,
            // so per-group figures and the overall figure come from one aggregation setup.
            return await _contextItem.LoadGroupedAggregationAsync(_aggregationFieldName, _function, _groupFieldName, cancellationToken);
        }

        protected override IMassDataContextItem CloneContextItem()
        {
            // Yields null when the item is not cloneable or its clone is not a mass-data context
            // item.
            return (_contextItem as ICloneableContextItem)?.Clone() as IMassDataContextItem;
        }
    }
}
