/*
 * Turns the result of a script into grouped widget values, each with a name, display text, numeric
 * value, color and an optional way to open that group's items. The script evaluator is built
 * lazily on the first request, and its change events are passed on as this evaluator's own.
 * Formatting falls back from the script's settings to the configured options, and colors fall back
 * from explicit ones to a generated palette. Unloading detaches and drops the script evaluator, so
 * the next request builds a fresh one.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue.GroupColors;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.Formatting.Number;
using DorvaLin.Core.Framework.Data.QueryFilter;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Data.Aggregation;
using DorvaLin.Core.Framework.Scripting.Data.Formatting;
using DorvaLin.Core.Framework.Scripting.Data.GroupedValue;
using DorvaLin.Core.Framework.Scripting.Evaluators;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue
{
    public class GroupedScriptWidgetValueEvaluator : AsyncBridgeValueEvaluator<IGroupedWidgetValues>, IGroupedWidgetValueEvaluator
    {
        private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
        private readonly IScriptValueFormatter _scriptValueFormatter;
        private readonly INumberFormatter _numberFormatter;
        private readonly IQueryFilterFactory _queryFilterFactory;
        private readonly DorvaLin.Core.DSL.Model.Widget.Property.ScriptProperty _script;
        private readonly ScriptContextProvider _scriptContextProvider;
        private readonly GroupedScriptWidgetValueEvaluatorOptions _options;

        private IValueEvaluator<ScriptGroupedValueResult> _valueEvaluator;

        public GroupedScriptWidgetValueEvaluator(
            IScriptEvaluatorFactory scriptEvaluatorFactory,
            IScriptValueFormatter scriptValueFormatter,
            INumberFormatter numberFormatter,
            IQueryFilterFactory queryFilterFactory,
            DorvaLin.Core.DSL.Model.Widget.Property.ScriptProperty script,
            ScriptContextProvider scriptContextProvider,
            GroupedScriptWidgetValueEvaluatorOptions options)
        {
            _scriptEvaluatorFactory = scriptEvaluatorFactory;
            _scriptValueFormatter = scriptValueFormatter;
            _numberFormatter = numberFormatter;
            _queryFilterFactory = queryFilterFactory;
            _script = script;
            _scriptContextProvider = scriptContextProvider;
            _options = options;
        }

        public override async Task<IGroupedWidgetValues> GetValueAsync(IGroupedWidgetValues defaultValue = null, CancellationToken cancellationToken = default)
        {
            // Created once and kept across calls, so the ValueChanged subscription is added only
            // once until OnUnload clears it.
            if (_valueEvaluator == null)
            {
                _valueEvaluator = _scriptEvaluatorFactory.CreateForScriptProperty<ScriptGroupedValueResult>(_scriptContextProvider, _script);
                _valueEvaluator.ValueChanged += OnScriptValueChanged;
            }

            var scriptGroupedValueResult = await _valueEvaluator.GetValueAsync(default, cancellationToken);
            // A missing result or a missing group array returns the caller's default rather than
            // an empty list; an empty array still yields an empty result.
            if (scriptGroupedValueResult?.Groups == null)
            {
                return defaultValue;
            }

            // The palette is sized to the group count, so index i below maps to a stable color for
            // the i-th group.
            var colorEvaluator = GroupedWidgetValueColorEvaluatorFactory.CreateColorEvaluator(
                _options.GroupColors, _options.InterpolateGroupColors, scriptGroupedValueResult.Groups.Length);

            // When the script supplies formatting, the defaults below are written into that same
            // object.
            var formatOptions = scriptGroupedValueResult.Formatting ?? new ScriptValueFormatOptions();

            if (formatOptions.DateFormat == null)
            {
                // A date-only format is used only when no date format came from the script and the
                // configured options carry the Default flag.
                if (_options.ValueFormatOptions?.ValueFormatOptions.HasFlag(ValueFormatOptions.Default) == true)
                {
                    formatOptions.DateFormat = new ScriptDateFormatOptions
                    {
                        Date = true,
                        Time = false,
                        Seconds = false,
                    };
                }
            }

            // Decimal places from the script win; the configured default fills in only when the
            // script left them null.
            formatOptions.DecimalPlaces ??= _options.DefaultDecimalPlaces;

            var values = new List<IGroupedWidgetValue>();

            for (var i = 0; i < scriptGroupedValueResult.Groups.Length; i++)
            {
                var group = scriptGroupedValueResult.Groups[i];

                var value = _scriptValueFormatter.Format(group.Value, formatOptions);
                // Empty formatted text is replaced by the missing-value placeholder, or by an
                // empty string when none is configured.
                if (string.IsNullOrEmpty(value))
                {
                    value = _options.ValueFormatOptions?.MissingValuePlaceholder ?? string.Empty;
                }

                if (string.IsNullOrEmpty(group.Name))
                {
                    // Writes the placeholder back into the script's group object, so the name
                    // passed on below is never null.
                    group.Name = _options.EmptyGroupNamePlaceholder ?? string.Empty;
                }

                var scriptGroupResult = group.Metadata as ScriptGroupResult;

                // Color precedence: the group's own color, then the color from its aggregation
                // metadata, then the palette; e.g. with three groups and no colors given, the
                // second gets colorEvaluator.GetColor(1).
                var color = group.Color ?? scriptGroupResult?.AggregatedGroupValue.GroupColor;

                // Only groups whose metadata carries a context item get an items factory; the
                // others pass null, which disables item creation for that value.
                var hasItemsContextItemFactory = scriptGroupResult?.ContextItem != null;

                values.Add(new GroupedWidgetValue(
                    group.Name,
                    value,
                    group.Value.Numeric,
                    color ?? colorEvaluator.GetColor(i),
                    hasItemsContextItemFactory
                        ? () => CreateItemsContextItem(scriptGroupResult)
                        : null));
            }

            // The decimal formatter captures the completed format options, so numbers formatted
            // later use the same decimal places and unit as the group values.
            return new GroupedWidgetValues(values, number => FormatDecimalValue(number, formatOptions));
        }

        private IMassDataContextItem CreateItemsContextItem(ScriptGroupResult scriptGroupResult)
        {
            if (scriptGroupResult == null)
            {
                return null;
            }

            // Clones the group's source item so the query change below never touches the shared
            // original; a non-cloneable source or a clone without a query gives null.
            if ((scriptGroupResult.ContextItem.SourceContextItem as ICloneableContextItem)?.Clone() is not IMassDataContextItemWithQuery itemsContextItem)
            {
                return null;
            }
            
            // The filter is built for the clone's object type; when none results, the clone keeps
            // its unfiltered query, otherwise that filter replaces the query's filter.
            var groupFilter = scriptGroupResult.AggregatedGroupValue.CreateGroupQueryFilter(_queryFilterFactory, itemsContextItem.ObjectType);
            if (groupFilter != null)
            {
                itemsContextItem.Query = itemsContextItem.Query.OverrideFilter(groupFilter);
            }

            return itemsContextItem;
        }

        private string FormatDecimalValue(decimal? value, ScriptValueFormatOptions formatting)
        {
            var formatted = _numberFormatter.Format(value, new DecimalFormatOptions(formatting?.DecimalPlaces));
            // The unit is appended after a space only when present; e.g. unit "kg" turns the
            // formatted number N into "N kg".
            return string.IsNullOrEmpty(formatting?.Unit)
                ? formatted
                : $"{formatted} {formatting.Unit}";
        }

        private void OnScriptValueChanged(IValueEvaluator valueEvaluator)
        {
            RaiseValueChanged();
        }

        public override void OnUnload()
        {
            if (_valueEvaluator != null)
            {
                _valueEvaluator.ValueChanged -= OnScriptValueChanged;
                _valueEvaluator.OnUnload();
                // Clearing the field makes the next GetValueAsync create and subscribe a new
                // script evaluator.
                _valueEvaluator = null;
            }
        }
    }
}
