using VelreRa.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue.GroupColors;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data.Aggregation;
using DorvaLin.Core.Framework.Data.QueryFilter;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue
{
    public abstract class GroupedContextItemWidgetValueEvaluatorBase : AsyncBridgeValueEvaluator<IGroupedWidgetValues>,
        IGroupedWidgetValueEvaluator
    {
        #region Private and protected fields, constructors, destructor

        private static readonly ILogger Logger = LogManager.Get<GroupedContextItemWidgetValueEvaluatorBase>();

        private readonly IQueryFilterFactory _queryFilterFactory;
        private readonly GroupedContextItemWidgetValueEvaluatorOptionsFactory _optionsFactory;

        private bool _registeredToChanges;

        protected GroupedContextItemWidgetValueEvaluatorBase(
            IQueryFilterFactory queryFilterFactory,
            GroupedContextItemWidgetValueEvaluatorOptionsFactory optionsFactory)
        {
            _queryFilterFactory = queryFilterFactory;
            _optionsFactory = optionsFactory;
        }

        #endregion

        #region Public methods

        /// <inheritdoc />
        public override async Task<IGroupedWidgetValues> GetValueAsync(
            IGroupedWidgetValues defaultValue = null,
            CancellationToken cancellationToken = default)
        {
            // Registers lazily on first load, and the flag keeps repeated loads from subscribing
            // the handler twice; OnUnload clears it so a later load subscribes again.
            if (!_registeredToChanges)
            {
                RegisterToChanges();
                _registeredToChanges = true;
            }

            try
            {
                try
                {
                    // Load aggrregations

                    ICoreGroupedAggregation groupsAggregation = await LoadGroupsAsync(cancellationToken);

                    // Options depend on the aggregation function, so they can only be built after
                    // the groups are loaded.
                    var options = _optionsFactory(groupsAggregation.Function);

                    // The ungrouped total is loaded only when the "all" group is wanted, which
                    // saves a second query.
                    ICoreUngroupedAggregation allGroupAggregation = options.IncludeAllGroup
                        ? await LoadAllGroupAsync(cancellationToken)
                        : null;

                    return CreateValues(allGroupAggregation, groupsAggregation, options);
                }
                catch (ContextItemLoadingException exception)
                {
                    // Grouping failed: fall back to the ungrouped total, shown only if the options
                    // for its function include the "all" group.
                    Logger.Error("Failed loading aggregated value groups.", exception);

                    // Load just the "ALL" group

                    ICoreUngroupedAggregation allGroupAggregation = await LoadAllGroupAsync(cancellationToken);

                    var options = _optionsFactory(allGroupAggregation.Function);

                    // A failure in this fallback load reaches the outer handler and also ends in
                    // defaultValue.
                    return options.IncludeAllGroup
                        ? CreateValues(allGroupAggregation, null, options)
                        : defaultValue;
                }
            }
            catch (OperationCanceledException)
            {
                // Canned cancellation exception => just propagate it
                throw;
            }
            catch (Exception exception)
            {
                // Any other failure yields defaultValue, so the widget shows a default rather than
                // an error.
                Logger.Error("Failed loading the aggregated value.", exception);

                return defaultValue;
            }
        }

        private IGroupedWidgetValues CreateValues(
            ICoreUngroupedAggregation allGroupAggregation,
            ICoreGroupedAggregation groupsAggregation,
            GroupedContextItemWidgetValueEvaluatorOptions options)
        {
            IReadOnlyList<ICoreGroupedAggregatedValue> groups = groupsAggregation == null
                ? Array.Empty<ICoreGroupedAggregatedValue>()
                : GetGroups(groupsAggregation, options);

            // This counts only the real groups; the "all" group is added as the
            // +1 below.
            var numberOfGroups = groups.Count;

            var groupedWidgetValues = new List<GroupedWidgetValue>();

            IGroupedWidgetValueColorEvaluator groupColorEvaluator = null;

            if (allGroupAggregation != null)
            {
                // Add "ALL" group with the statistics of all groups combined and without grouping.

                // The only considered values when creating the @ALL group are the values from groups,
                // which are represented in the aggregation and for which the options settings pre-evaluates as "not ignored"

                bool AreIgnoredGroupsPresent() => options.IgnoreGroupsWithZeroValues || options.IgnoreGroupsWithMissingValues;

                // True when grouped data exists but every group was filtered out as zero or
                // missing; the "all" group is then left out instead of standing alone.
                bool ShouldPreEvaluateGroupNeccessity() =>
                    groupsAggregation != null && // group aggregation is present
                    !groups.Any() && // BAD! No groups representing the actual data values are included! See M5-18770
                    AreIgnoredGroupsPresent();

                bool isNecessaryToCreateGroup = !ShouldPreEvaluateGroupNeccessity();

                if (isNecessaryToCreateGroup)
                {
                    var coreAggregatedValue = allGroupAggregation.Value;

                    // The palette is sized for the real groups plus the "all" group, so with 3
                    // groups it yields 4 colours and "all" takes index 0.
                    groupColorEvaluator = GroupedWidgetValueColorEvaluatorFactory.CreateColorEvaluator(
                        options.GroupColors,
                        options.InterpolateGroupColors,
                        numberOfGroups + 1);

                    groupedWidgetValues.Add(new GroupedWidgetValue(
                            options.AllGroupName,
                            coreAggregatedValue.FormatValue(options.ValueFormatOptions),
                            GetNumericValue(coreAggregatedValue),
                            groupColorEvaluator.GetColor(groupedWidgetValues.Count),
                            () => CreateItemsContextItem(null)));
                }
            }

            // When no "all" group was added, the palette is sized for the real groups only.
            if (groupColorEvaluator == null)
            {
                // Only the actual groups will be represented.
                groupColorEvaluator = GroupedWidgetValueColorEvaluatorFactory.CreateColorEvaluator(
                    options.GroupColors,
                    options.InterpolateGroupColors,
                    numberOfGroups);
            }

            foreach (var group in groups)
            {
                var groupName = group.FormatGroupValue();

                if (string.IsNullOrEmpty(groupName))
                {
                    groupName = options.EmptyGroupNamePlaceholder ?? string.Empty;
                }

                var formattedCoreAggregatedValue = group.FormatValue(options.ValueFormatOptions);
                groupedWidgetValues.Add(new GroupedWidgetValue(
                    groupName,
                    formattedCoreAggregatedValue,
                    GetNumericValue(group),
                    group.GroupColor ?? groupColorEvaluator.GetColor(groupedWidgetValues.Count),
                    () => CreateItemsContextItem(@group)));
            }

            return new GroupedWidgetValues(
                groupedWidgetValues,
                value => FormatNumericValue(groupsAggregation ?? (ICoreAggregation)allGroupAggregation, value, options.ValueFormatOptions));
        }

        #endregion

        #region Abstract methods

        /// <summary> Registers an event handler to the underlying context item. </summary>
        protected abstract void RegisterToChanges();

        /// <summary> Unregisters an event handler from the underlying context item. </summary>
        protected abstract void UnregisterFromChanges();

        /// <summary>
        /// Loads grouped aggregation.
        /// </summary>
        protected abstract Task<ICoreGroupedAggregation> LoadGroupsAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Loads aggregation without gropuping. Covers the "ALL" group.
        /// </summary>
        protected abstract Task<ICoreUngroupedAggregation> LoadAllGroupAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Returns clone of the underlying context item. The item should be returned without query filter applied.
        /// </summary>
        protected abstract IMassDataContextItem CloneContextItem();

        #endregion

        #region Private methods

        /// <summary>
        /// Reads groups section item from core aggregation.
        /// Observes options settings.
        /// </summary>
        private IReadOnlyList<ICoreGroupedAggregatedValue> GetGroups(
            ICoreGroupedAggregation groupsAggregation,
            GroupedContextItemWidgetValueEvaluatorOptions options)
        {
            // Always perform grouping on values, possibly NULL
            CoreGroupedAggregationListingOptions groupOptions = CoreGroupedAggregationListingOptions.None;

            // Consider multiple selection when grouping values
            if (!options.ConsiderMultiselect)
            {
                // The flag is set when multiselect is NOT considered: each selection set is then
                // split into separate groups.
                groupOptions |= CoreGroupedAggregationListingOptions.ResolveMultiSelectionGroups;
            }

            // Ignore entries of NULL values
            if (options.IgnoreGroupsWithMissingValues)
            {
                groupOptions |= CoreGroupedAggregationListingOptions.IgnoreGroupsWithNullValues;
            }

            // Ignore zero units
            if (options.IgnoreGroupsWithZeroValues)
            {
                groupOptions |= CoreGroupedAggregationListingOptions.IgnoreGroupsWithZeroValues;
            }

            return groupsAggregation.GetGroups(groupOptions);
        }

        private decimal? GetNumericValue(ICoreAggregatedValue coreAggregatedValue)
        {
            // Only int, long, float, double and decimal become a number; any other type, or null,
            // gives a null numeric value.
            var value = coreAggregatedValue.GetValue<object>();

            try
            {
                return value switch
                {
                    int intValue => Convert.ToDecimal(intValue),
                    long longValue => Convert.ToDecimal(longValue),
                    float floatValue => Convert.ToDecimal(floatValue),
                    double doubleValue => Convert.ToDecimal(doubleValue),
                    decimal decimalValue => decimalValue,
                    _ => null
                };
            }
            catch (OverflowException)
            {
                // Should not happen, but storage interfaces do not guarantee that the value is in scope ...
                return null;
            }
        }

        private string FormatNumericValue(
            ICoreAggregation aggregation,
            decimal value,
            CoreAggregatedValueFormatOptions valueFormatOptions)
        {
            try
            {
                // Int and Long fields get a boxed value only for whole numbers; 2.5 on an Int
                // field passes null to the formatter.
                bool IsWholeNumber() => value % 1 == 0;

                // NOTE: Formatting is performed by the PropertyController with the undelying PropertyFormatter, which expect
                //       the number of inconing type: Because of this, we will box the decimal value according to the
                //       field definition of the aggregated field.

                // ReSharper disable once ConvertSwitchStatementToSwitchExpression
                object boxedValue = aggregation.ValueFieldDefinition.FieldType switch
                {
                    DorvaLin.Core.DSL.Model.Data.FieldType.Int => IsWholeNumber() ? (object)Convert.ToInt32(value) : null,
                    DorvaLin.Core.DSL.Model.Data.FieldType.Long => IsWholeNumber() ? (object)Convert.ToInt64(value) : null,
                    DorvaLin.Core.DSL.Model.Data.FieldType.Decimal => value,
                    DorvaLin.Core.DSL.Model.Data.FieldType.Currency => value,
                    DorvaLin.Core.DSL.Model.Data.FieldType.Double => value,
                    _ => null
                };

                // A null from the formatter becomes an empty string, so callers never receive
                // null.
                return aggregation.FormatValue(boxedValue, valueFormatOptions) ?? string.Empty;
            }
            catch (OverflowException)
            {
                // Should not happen, but storage interfaces do not guarantee that the value is in scope ...
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the record list opened from a group: a clone of the item with the group filter
        /// written over its query.
        /// </summary>
        private IMassDataContextItemWithQuery CreateItemsContextItem(ICoreGroupedAggregatedValue coreGroupedAggregatedValue)
        {
            var clonedContextItem = CloneContextItem() as IMassDataContextItemWithQuery;

            // NOTE: this should not happen, but we should not count on the behavior of core API

            if (clonedContextItem == null)
            {
                return null;
            }

            // Create filter rule from group value

            IQueryFilter groupFilter = coreGroupedAggregatedValue?.CreateGroupQueryFilter(
                _queryFilterFactory,
                clonedContextItem.ObjectType);

            // Overlap the existing query filter with the created one

            if (groupFilter != null)
            {
                // OverrideFilter is given the clone's query, so the shown item's own query is not
                // changed here.
                clonedContextItem.Query = QueryUtils.OverrideFilter(clonedContextItem.Query, groupFilter);
            }

            return clonedContextItem;
        }

        protected void OnContextItemChanged(IContextItemWithChangeDetection contextItem)
        {
            RaiseValueChanged();
        }

        #endregion

        #region Disposing

        public override void OnUnload()
        {
            if (_registeredToChanges)
            {
                UnregisterFromChanges();
                _registeredToChanges = false;
            }
        }

        #endregion
    }
}
