/*
 * Wraps grouped widget values for chart display. The constructor turns each value into a
 * ChartDataItem once, the caller sets display options afterwards, and number formatting is passed
 * back to the wrapped values.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue;
using DorvaLin.Core.DSL.Model.Widget.Definition.Chart;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Chart
{
	public class ChartData
	{
		private readonly IGroupedWidgetValues _values;

		public GroupedValuesChartType ChartType { get; set; }

		public IReadOnlyList<ChartDataItem> Items { get; }

		public bool ShowLegend { get; set; }

		public bool ShowDataLabel { get; set; }

		public GroupedValuesChartLegendPosition LegendPosition { get; set; }

		public ChartData(IGroupedWidgetValues values)
		{
			_values = values;
			// ToArray fixes the item list when the chart data is built, so later enumeration of
			// the source is not repeated.
			Items = _values.Select(value => new ChartDataItem(value)).ToArray();
		}

		public string FormatValue(decimal valueToFormat)
		{
			return _values.FormatNumericValue(valueToFormat);
		}
	}
}
