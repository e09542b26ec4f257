/*
 * Stacks the children vertically at the full given width. Filler children share whatever height
 * the non-filler children leave over. Measure adds up the visible heights, counting each filler at
 * a fixed 500. Layout splits the given height among the fillers, or, when no filler is visible,
 * stretches the last visible child to the bottom.
 */
using System.Linq;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter
{
	public class HorizontalLayoutColumnLayouter : LayouterBase
	{
		/// <summary>
		/// Height a filler is measured with and counted as during Measure, since its real height is
		/// only known at Layout.
		/// </summary>
		private const int DEFAULT_FILLER_HEIGHT = 500;

		public HorizontalLayoutColumnLayouter()
		{
			StretchesNonFillerViews = true;
		}

		public override CrossSize Measure(CrossSizeSpec sizeSpec, CrossSize visibleSize)
		{
			if (sizeSpec.WidthSpec.Unspecified) { return CrossSize.Empty; }

			var width = sizeSpec.WidthSpec.Dimension;
			var childWidthSpec = CrossDimensionSpec.CreateExact(width);
			var childHeightSpec = CrossDimensionSpec.CreateUnspecified();

			if (!Children.Any()) { return CrossSize.Empty; }

			var height = 0.0;
			var numVisibleChildren = 0;

			foreach (var child in Children)
			{
				var childHeight = 0.0;
				if (child.IsFiller)
				{
					child.Measure(new CrossSizeSpec(childWidthSpec, CrossDimensionSpec.CreateExact(DEFAULT_FILLER_HEIGHT)));
					childHeight = DEFAULT_FILLER_HEIGHT;
				}
				else
				{
					childHeight = child.Measure(new CrossSizeSpec(childWidthSpec, childHeightSpec)).Height;
				}

				if (child.IsVisible)
				{
					numVisibleChildren++;
					height += childHeight;
				}
			}

			// One spacing goes between each pair of visible children.
			if (height > 0 && numVisibleChildren > 0)
			{
				height += (numVisibleChildren - 1) * Spacing;
			}

			return new CrossSize(width, height);
		}

		public override void Layout(CrossRect rect)
		{
			var minHeight = 0.0;

			if (Children.Length == 0) { return; }

			var numChildren = 0;
			var numFillerChildren = 0;
			foreach (var child in Children)
			{
				if (child.IsVisible)
				{
					numChildren++;
					if (child.IsFiller) { numFillerChildren++; }
					else { minHeight += child.Size.Height; }
				}
			}

			double extraHeight;
			// Fillers split evenly what is left after the non-filler heights and the spacing. For
			// example, with a height of 1000, children of 200 and 100, one filler and spacing 10,
			// the filler gets 1000 - 300 - 20 = 680.
			if (numFillerChildren > 0) { extraHeight = (rect.Height - minHeight - (Spacing * (numChildren - 1))) / numFillerChildren; }
			else { extraHeight = rect.Height; }

			var top = 0d;
			var wasFillerExpanded = false;
			foreach (var child in Children)
			{
				double childHeight;
				if (child.IsFiller)
				{
					childHeight = extraHeight;
					if (child.IsVisible) { wasFillerExpanded = true; }
				}
				else
				{
					childHeight = child.Size.Height;
					// Any visible filler comes before the last visible non-filler, so this stretch
					// only happens when no visible filler exists. The child then takes all the
					// height from its top down to the bottom of the rect.
					if (child == Children.LastOrDefault(visibleChild => visibleChild.IsVisible) && !wasFillerExpanded)
					{
						childHeight = rect.Height - top;
					}
				}

				// Children are placed from the origin (0, top), not from the rect's X and Y.
				// Hidden children are still laid out, but do not advance `top`.
				child.Layout(new CrossRect(new CrossPoint(0, top), new CrossSize(rect.Width, childHeight)));
				if (child.IsVisible) { top += childHeight + Spacing; }
			}
		}
	}
}
