/*
 * Maps a group index to a color by spreading the given colors evenly over the item count. It
 * blends linearly between neighbouring colors once there are more items than colors.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing.Colors;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue.GroupColors
{
	using IColorInterpolator = DorvaLin.Core.Base.Resource.IColorInterpolator;

	public class GroupedWidgetValueInterpolatedColorEvaluator : IGroupedWidgetValueColorEvaluator
	{
		private readonly IReadOnlyList<Color> _colors;
		private readonly int _itemCount;
		private IColorInterpolator _colorInterpolator;

		public GroupedWidgetValueInterpolatedColorEvaluator(IReadOnlyList<Color> colors, int itemCount)
		{
			_colors = colors;
			_itemCount = itemCount;
		}

		public Color GetColor(int index)
		{
			// Any index at or past the item count gets transparent.
			if (index >= _itemCount)
			{
				return Color.Transparent;
			}

			// When there are enough colors, each index takes its own color directly and nothing is
			// blended.
			if (_itemCount <= _colors.Count)
			{
				return _colors[index];
			}

			// Zero based for both index and color count
			var targetIndex = index * (_colors.Count - 1m) / (_itemCount - 1m);
			// The interpolator is built on the first blended lookup and reused afterwards.
			_colorInterpolator = _colorInterpolator ?? CreateColorIterpolator();
			return _colorInterpolator.ColorAt((double)targetIndex);
		}

		private IColorInterpolator CreateColorIterpolator()
		{
			return new MultiColorInterpolator(GenerateColorInterpolators().ToArray());

			IEnumerable<IColorInterpolator> GenerateColorInterpolators()
			{
				// Each adjacent color pair gets one segment spanning positions i to i + 1.
				// Together the segments cover 0 to Count - 1, the full range of targetIndex.
				for (var i = 0; i < _colors.Count - 1; i++)
				{
					yield return new LinearColorInterpolator(i, _colors[i], i + 1, _colors[i + 1]);
				}
			}
		}
	}
}
