/*
 * Hands out colors by cycling through the list, so indices past the end wrap around.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue.GroupColors
{
	public class GroupedWidgetValueRollingColorEvaluator : IGroupedWidgetValueColorEvaluator
	{
		private readonly IReadOnlyList<Color> _colors;

		public GroupedWidgetValueRollingColorEvaluator(IReadOnlyList<Color> colors)
		{
			_colors = colors;
		}

		public Color GetColor(int index)
		{
			// With 3 colors, index 4 gives color 1. The list must not be empty.
			var colorIndex = index % _colors.Count;
			return _colors[colorIndex];
		}
	}
}
