/*
 * Adapts one grouped value for drawing and tapping. Label, number, formatted text and fill color
 * are read live from the wrapped value, and a tap can yield a context item.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue;
using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Chart
{
	public class ChartDataItem
	{
		private readonly IGroupedWidgetValue _groupedWidgetValue;

		public string Label => _groupedWidgetValue.GroupName;

		/// <summary>
		/// A null numeric value is drawn as 0.
		/// </summary>
		public decimal Value => 
			_groupedWidgetValue.NumericValue.GetValueOrDefault();

		public string FormattedValue => 
			_groupedWidgetValue.FormattedValue;

		public Color FillColor => 
			_groupedWidgetValue.Color;

		public ChartDataItem(IGroupedWidgetValue groupedWidgetValue)
		{
			_groupedWidgetValue = groupedWidgetValue;
		}

		public IMassDataContextItem CreateItemsContextItem()
		{
			// Returns null when the value reports that it cannot build an item, and callers then
			// ignore the tap.
			if (!_groupedWidgetValue.CanCreateItemsContextItem)
			{
				return null;
			}

			return _groupedWidgetValue.CreateItemsContextItem();
		}
	}
}
