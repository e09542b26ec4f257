/*
 * Picks how grouped values get their colors. Blending is used only when it is requested and there
 * are at least two colors.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue.GroupColors
{
	public static class GroupedWidgetValueColorEvaluatorFactory
	{
		public static IGroupedWidgetValueColorEvaluator CreateColorEvaluator(IReadOnlyList<Color> groupColors, bool interpolateGroupColors, int groupCount)
		{
			// A null or empty list falls back to a single transparent color, so every group is
			// transparent.
			if (groupColors == null || !groupColors.Any())
			{
				return new GroupedWidgetValueRollingColorEvaluator(new[] { Color.Transparent });
			}

			// With a single color there is nothing to blend, so every index gets that color
			// whatever the flag says.
			if (groupColors.Count == 1)
			{
				return new GroupedWidgetValueRollingColorEvaluator(new[] { groupColors[0] });
			}
			if (!interpolateGroupColors)
			{
				return new GroupedWidgetValueRollingColorEvaluator(groupColors);
			}
			return new GroupedWidgetValueInterpolatedColorEvaluator(groupColors, groupCount);
		}
	}
}
