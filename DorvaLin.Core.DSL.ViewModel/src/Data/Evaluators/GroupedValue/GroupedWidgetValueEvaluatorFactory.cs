/*
 * Chooses and configures the evaluator that produces grouped values for list and chart widgets.
 * The list and chart methods first try an aggregation over a named context item, then a script,
 * and otherwise return null. A context item is served by the mass-data evaluator when it supports
 * mass-data aggregation and the widget names an input field. Otherwise it is served by the
 * grouped-aggregation evaluator when it implements that interface. Lists add an "all" group and
 * use one color, while charts use a palette chosen by a feature flag.
 */
using System;
using System.Globalization;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data.Aggregation;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.Formatting.Number;
using DorvaLin.Core.Framework.Data.QueryFilter;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Data.Formatting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.Chart;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue
{
	public class GroupedWidgetValueEvaluatorFactory : IGroupedWidgetValueEvaluatorFactory
	{
		private readonly IQueryFilterFactory _queryFilterFactory;
		/// <summary>
		/// The flag is read each time chart options are built, so the palette follows the feature
		/// state at that moment.
		/// </summary>
		private readonly IFeatureSet _featureSet;
		private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
		private readonly IScriptValueFormatter _scriptValueFormatter;
		private readonly INumberFormatter _numberFormatter;
		/// <summary>
		/// Fixed palette that is cycled through when color interpolation is off.
		/// </summary>
		private static readonly Color[] ChartRollingColors = { Colors.ChartColorDarkBlue, Colors.ChartColorLightBlue, Colors.ChartColorYellow, Colors.ChartColorRed1, Colors.ChartColorGreen, Colors.ChartColorPurple, Colors.ChartColorRed2, Colors.ChartColorGrayBlueGreen };
		/// <summary>
		/// Palette that is blended across the groups when the interpolated chart colors feature is
		/// available.
		/// </summary>
		private static readonly Color[] ChartInterpolatedColors = { Colors.ChartColorInterpolated1, Colors.ChartColorInterpolated2, Colors.ChartColorInterpolated3, Colors.ChartColorInterpolated4, Colors.ChartColorInterpolated5, Colors.ChartColorInterpolated6 };

		public GroupedWidgetValueEvaluatorFactory(IQueryFilterFactory queryFilterFactory, IFeatureSet featureSet, IScriptEvaluatorFactory scriptEvaluatorFactory, IScriptValueFormatter scriptValueFormatter, INumberFormatter numberFormatter)
		{
			_queryFilterFactory = queryFilterFactory;
			_featureSet = featureSet;
			_scriptEvaluatorFactory = scriptEvaluatorFactory;
			_scriptValueFormatter = scriptValueFormatter;
			_numberFormatter = numberFormatter;
		}

		/// <summary>
		/// Builds the evaluator for a grouped-values list. A non-null aggregation always wins: its
		/// result is returned even when it is null, so a script in the same data source is then
		/// never used.
		/// </summary>
		public IGroupedWidgetValueEvaluator CreateListEvaluator(IContext context, ScriptContextProvider scriptContextProvider, IGroupedValuesListDefinition widgetDefinition)
		{
			var dataSource = widgetDefinition?.DataSource;
			if (dataSource?.Aggregation != null)
			{
				return CreateContextItemEvaluatorForList(context, widgetDefinition, function =>
				{
					var builder = new CoreAggregatedValueFormatOptions.Builder();
					// Count results show a missing value as "0" and use the trimming format
					// option. Every other function uses the unavailable-value caption and default
					// formatting.
					if (function == AggregationFunction.Count)
					{
						// The invariant culture keeps the placeholder as the plain digit 0
						// whatever the current culture is.
						builder.WithMissingValuePlaceholder(0.ToString(CultureInfo.InvariantCulture))
							.WithValueFormatOptions(ValueFormatOptions.TrimNonSignificantDecimalDigits);
					}
					else
					{
						builder.WithMissingValuePlaceholder(Strings.GroupedValuesUnavailableValue)
							.WithValueFormatOptions(ValueFormatOptions.Default);
					}

					return builder.Build();
				});
			}
			// Reached only without an aggregation, and the script must actually contain script
			// text.
			if (dataSource?.Script != null && dataSource.Script.ContainsScript)
			{
				// Script lists get one default value color and the unavailable-value caption for
				// missing values.
				return new GroupedScriptWidgetValueEvaluator(_scriptEvaluatorFactory, _scriptValueFormatter, _numberFormatter, _queryFilterFactory, dataSource.Script.Script, scriptContextProvider, new GroupedScriptWidgetValueEvaluatorOptions()
				{
					GroupColors = new[] { Colors.GroupedValuesListDefaultValueColor },
					EmptyGroupNamePlaceholder = Strings.GroupedValuesEmptyGroupCaption,
					ValueFormatOptions = new CoreAggregatedValueFormatOptions.Builder()
						.WithMissingValuePlaceholder(Strings.GroupedValuesUnavailableValue)
						.Build()
				});
			}

			// Null when the definition or data source is missing or offers neither kind of source.
			return null;
		}

		/// <summary>
		/// Registration lists take only the context-item path, with the same list options for every
		/// aggregation function. Zero values are formatted as empty and missing values as an empty
		/// string, and the result is null when there is no aggregation.
		/// </summary>
		public IGroupedWidgetValueEvaluator CreateRegistrationListEvaluator(IContext context, IGroupedValuesListDefinition widgetDefinition)
		{
			return CreateContextItemEvaluatorForList(context, widgetDefinition, _ => new CoreAggregatedValueFormatOptions.Builder()
				.FormatZeroValueToEmpty()
				.WithMissingValuePlaceholder(string.Empty)
				.Build());
		}

		/// <summary>
		/// Shared list path that turns the per-function format options into full list options and
		/// tries the context item. Null when the definition, its aggregation or a suitable context
		/// item is missing.
		/// </summary>
		private IGroupedWidgetValueEvaluator CreateContextItemEvaluatorForList(IContext context, IGroupedValuesListDefinition widgetDefinition, Func<AggregationFunction, CoreAggregatedValueFormatOptions> valueFormatOptionsFactory)
		{
			if (widgetDefinition == null)
			{
				return null;
			}

			var dataSource = widgetDefinition.DataSource;
			// The options lambda runs per aggregation function, and zero-valued groups are hidden
			// only for Count with HideEmptyEntries set. For example, Sum with HideEmptyEntries
			// drops groups lacking a value but keeps a group whose sum is 0.
			if (dataSource?.Aggregation != null && TryCreateListContextItemEvaluator(context, dataSource.Aggregation, widgetDefinition, function => new GroupedContextItemWidgetValueEvaluatorOptions
			{
				IncludeAllGroup = true,
				AllGroupName = Strings.GroupedValuesAllGroupCaption,
				IgnoreGroupsWithMissingValues = widgetDefinition.HideEmptyEntries,
				IgnoreGroupsWithZeroValues = function == AggregationFunction.Count && widgetDefinition.HideEmptyEntries,
				ConsiderMultiselect = widgetDefinition.ConsiderMultiselect,
				EmptyGroupNamePlaceholder = Strings.GroupedValuesEmptyGroupCaption,
				GroupColors = new[] { Colors.GroupedValuesListDefaultValueColor },
				ValueFormatOptions = valueFormatOptionsFactory(function)
			}, out var evaluator))
			{
				return evaluator;
			}

			return null;
		}

		/// <summary>
		/// Resolves the named context item and picks an evaluator by the interfaces it implements.
		/// It returns false with a null evaluator when the context is null, the name is unknown, or
		/// neither interface fits.
		/// </summary>
		private bool TryCreateListContextItemEvaluator(IContext context, GroupedAggregationContextItemProperty contextItemProperty, IGroupedValuesListDefinition widgetDefinition, GroupedContextItemWidgetValueEvaluatorOptionsFactory optionsFactory, out IGroupedWidgetValueEvaluator evaluator)
		{
			evaluator = null;

			if (context == null || !context.TryGet<IContextItem>(contextItemProperty.ContextItemName, out var contextItem))
			{
				return false;
			}

			// Mass-data items are checked first, and for lists they always count the input field's
			// values with no aggregated-by field name.
			if (contextItem is IMassDataContextItemWithAggregation aggregatedFilteredContextItem)
			{
				// Without an input field name, a mass-data item can still match the
				// grouped-aggregation check below if it also implements that interface.
				if (!string.IsNullOrEmpty(widgetDefinition.InputField?.Name))
				{
					evaluator = new GroupedMassDataContextItemWidgetValueEvaluator(_queryFilterFactory, aggregatedFilteredContextItem, null, AggregationFunction.Count, widgetDefinition.InputField.Name, optionsFactory);
					return true;
				}
			}

			if (contextItem is IContextItemWithGroupedAggregation contextItemWithHierarchicalAggregation)
			{
				evaluator = new GroupedAggregationContextItemWidgetValueEvaluator(_queryFilterFactory, contextItemWithHierarchicalAggregation, optionsFactory);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Builds the chart evaluator. Unlike the list path, a failed context-item attempt falls
		/// through to the script.
		/// </summary>
		public IGroupedWidgetValueEvaluator CreateChartEvaluator(IContext context, ScriptContextProvider scriptContextProvider, IGroupedValuesChartDefinition widgetDefinition)
		{
			var dataSource = widgetDefinition?.DataSource;
			if (dataSource?.Aggregation != null && TryCreateChartContextItemEvaluator(context, dataSource.Aggregation, widgetDefinition, out var evaluator))
			{
				return evaluator;
			}
			if (dataSource?.Script != null && dataSource.Script.ContainsScript)
			{
				// One feature check sets both the flag and the palette, so the color factory gets
				// the interpolated palette only when interpolation is on.
				var interpolateGroupColors = _featureSet.InterpolatedChartColors.IsAvailable;
				var colors = interpolateGroupColors ? ChartInterpolatedColors : ChartRollingColors;
				// Script charts default to two decimal places and set no missing-value placeholder
				// here.
				return new GroupedScriptWidgetValueEvaluator(_scriptEvaluatorFactory, _scriptValueFormatter, _numberFormatter, _queryFilterFactory, dataSource.Script.Script, scriptContextProvider, new GroupedScriptWidgetValueEvaluatorOptions()
				{
					EmptyGroupNamePlaceholder = Strings.GroupedValuesEmptyGroupCaption,
					InterpolateGroupColors = interpolateGroupColors,
					GroupColors = colors,
					DefaultDecimalPlaces = 2,
					ValueFormatOptions = new CoreAggregatedValueFormatOptions.Builder()
						.WithValueFormatOptions(ValueFormatOptions.TrimNonSignificantDecimalDigits)
						.Build()
				});
			}

			return null;
		}

		/// <summary>
		/// Chart counterpart of the list helper, with its options built by a local function instead
		/// of a factory passed in by the caller.
		/// </summary>
		private bool TryCreateChartContextItemEvaluator(IContext context, GroupedAggregationContextItemProperty contextItemProperty, IGroupedValuesChartDefinition widgetDefinition, out IGroupedWidgetValueEvaluator evaluator)
		{
			evaluator = null;

			if (context == null || !context.TryGet<IContextItem>(contextItemProperty.ContextItemName, out var contextItem))
			{
				return false;
			}

			// Ignores the aggregation function. Charts never add an "all" group, drop groups
			// lacking values, keep zero-valued groups and honour multiselect.
			GroupedContextItemWidgetValueEvaluatorOptions OptionsFactory(AggregationFunction function)
			{
				var interpolateGroupColors = _featureSet.InterpolatedChartColors.IsAvailable;
				var colors = interpolateGroupColors ? ChartInterpolatedColors : ChartRollingColors;
				return new GroupedContextItemWidgetValueEvaluatorOptions
				{
					IncludeAllGroup = false,
					IgnoreGroupsWithMissingValues = true,
					IgnoreGroupsWithZeroValues = false,
					ConsiderMultiselect = true,
					EmptyGroupNamePlaceholder = Strings.GroupedValuesEmptyGroupCaption,
					GroupColors = colors,
					InterpolateGroupColors = interpolateGroupColors,
					ValueFormatOptions = new CoreAggregatedValueFormatOptions.Builder()
						.WithValueFormatOptions(ValueFormatOptions.Default)
						.Build()
				};
			}

			if (contextItem is IMassDataContextItemWithAggregation aggregatedFilteredContextItem)
			{
				if (!string.IsNullOrEmpty(widgetDefinition.InputField?.Name))
				{
					// Unlike lists, the widget's own aggregation function and aggregated-by field
					// name are passed through.
					evaluator = new GroupedMassDataContextItemWidgetValueEvaluator(_queryFilterFactory, aggregatedFilteredContextItem, widgetDefinition.AggregatedBy?.Name, widgetDefinition.Aggregation, widgetDefinition.InputField.Name, OptionsFactory);
					return true;
				}
			}

			if (contextItem is IContextItemWithGroupedAggregation contextItemWithHierarchicalAggregation)
			{
				evaluator = new GroupedAggregationContextItemWidgetValueEvaluator(_queryFilterFactory, contextItemWithHierarchicalAggregation, OptionsFactory);
				return true;
			}

			return false;
		}
	}
}
