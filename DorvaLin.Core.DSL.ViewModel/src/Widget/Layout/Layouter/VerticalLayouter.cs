/*
 * Stacks the visible child views from top to bottom, Spacing apart, inside the padding. When no
 * visible child is a filler, every child keeps its measured height and the layouter asks for a
 * scroller. With fillers, the non-filler heights and the spacing are subtracted from the visible
 * height, and the rest is split among the fillers by their Ratios. If the smallest filler share
 * falls below 120, each smallest ratio unit gets a fixed 300 instead and a scroller is requested.
 * DetermineLayoutParams picks the mode on child changes, and Measure fills _childSizes for Layout.
 */
using System;
using System.Linq;

using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter
{
	public class VerticalLayouter
		: LayouterBase
	{
		#region constants

		private const int THRESHOLD_MIN_FILLER_HEIGHT = 120;
		private const int NESTED_FILLER_HEIGHT = 300;

		#endregion

		#region fields

		private bool _containsFillerWidgets;
		/// <summary>
		/// Set by MeasureWithFillerViews when the fillers got fixed nested heights;
		/// DetermineLayoutParams then keeps asking for a scroller.
		/// </summary>
		private bool _fillerViewsAreNested;

		/// <summary>
		/// Heights per child index from the last filler measure; null makes Layout use the plain
		/// stacking path.
		/// </summary>
		private double[] _childSizes;

		/// <summary>
		/// Null until a visible child is found; a filler at the top or bottom edge drops that
		/// edge's padding so that it reaches the border.
		/// </summary>
		private bool? _firstVisibleChildIsFiller;
		private bool? _lastVisibleChildIsFiller;

		#endregion

		#region properties

		/// <summary>
		/// Per-child weights matched to Children by index; a filler whose entry is 0 is treated as
		/// invisible.
		/// </summary>
		public int[] Ratios { get; set; }

		#endregion

		#region methods

		protected override void OnChildrenChanged()
		{
			base.OnChildrenChanged();
			DetermineLayoutParams();
		}

		public override void OnChildVisibilityChanged()
		{
			base.OnChildVisibilityChanged();
			DetermineLayoutParams();
		}

		protected override void OnChildWidgetRequestedSizeChanged()
		{
			base.OnChildWidgetRequestedSizeChanged();
			DetermineLayoutParams();
		}

		private void DetermineLayoutParams()
		{
			// Nothing changes while the layouter may not ask for a scroller.
			if (Children == null || !CanRequestScroller) return;

			_containsFillerWidgets = GetVisibleChildren().Any(child => child.IsFiller);
			// Uses the nested flag from the most recent measure.
			NeedsScroller = !_containsFillerWidgets || _fillerViewsAreNested;
			LayoutDependsOnVisibleSize = _containsFillerWidgets;
		}

		public override CrossSize Measure(CrossSizeSpec sizeSpec, CrossSize visibleSize)
		{
			if (sizeSpec.WidthSpec.Unspecified)
			{
				return CrossSize.Empty;
			}

			if (_containsFillerWidgets)
			{
				return MeasureWithFillerViews(sizeSpec, visibleSize);
			}
			else
			{
				return MeasureWithoutFillerViews(sizeSpec);
			}
		}

		public override void Layout(CrossRect rect)
		{
			// A filler measure with no visible height leaves _childSizes null, so Layout falls
			// back to plain stacking.
			if (_containsFillerWidgets && _childSizes != null)
			{
				LayoutWithFillerViews(rect);
			}
			else
			{
				LayoutWithoutFillerViews(rect);
			}
		}

		#region measure/layout without filler views

		private CrossSize MeasureWithoutFillerViews(CrossSizeSpec sizeSpec)
		{
			var childWidth = Math.Max(0, sizeSpec.WidthSpec.Dimension - TotalHorizontalPadding);
			var result = new CrossSize(childWidth, 0);
			var childMeasureSpec = new CrossSizeSpec(
				CrossDimensionSpec.CreateExact(childWidth),
				CrossDimensionSpec.CreateUnspecified());

			int visibleChildCount = 0;
			foreach (var child in GetVisibleChildren())
			{
				var size = child.Measure(childMeasureSpec);
				visibleChildCount++;

				result = result.Expand(0, size.Height);
			}

			// Example: visible heights 40, 50 and 60 with Spacing 8 and vertical padding of 20 in
			// total give 150 + 16 + 20 = 186.
			return result.Expand(TotalHorizontalPadding, TotalVerticalPadding + CalculateTotalVerticalSpacing(visibleChildCount));
		}

		private void LayoutWithoutFillerViews(CrossRect rect)
		{
			_childSizes = null;

			var currentPosition = new CrossPoint(LeftPadding, TopPadding);
			foreach (var child in GetVisibleChildren())
			{
				var width = child.AllowsHorizontalResizing ?
					rect.Size.Width - TotalHorizontalPadding :
					child.Size.Width;
				var height = child.Size.Height;
				var size = new CrossSize(width, height);
				child.Layout(new CrossRect(currentPosition, size));
				currentPosition = currentPosition.Offset(0, size.Height + Spacing);
			}
		}

		#endregion

		#region measure/layout with filler views

		private CrossSize MeasureWithFillerViews(CrossSizeSpec sizeSpec, CrossSize visibleSize)
		{
			_childSizes = null;

			// With no visible height nothing can be split, so an empty size is returned and
			// _childSizes stays null.
			if (visibleSize.Height <= 0)
			{
				return CrossSize.Empty;
			}

			int[] ratios = CalculateRatios();

			// Measure all children that have a ratio of 0 and/or are not filler widgets. All children that are filler
			// widgets are only measured in order to determine their ratio relative to all other filler widgets.
			_childSizes = new double[Children.Length];
			_firstVisibleChildIsFiller = null;
			_lastVisibleChildIsFiller = null;
			double occupiedHeight = 0;
			int totalRatioForFillerViews = 0;
			int minRatioForFillerViews = int.MaxValue;
			int visibleChildCount = 0;
			var childWidth = Math.Max(0, sizeSpec.WidthSpec.Dimension - TotalHorizontalPadding);
			var childMeasureSpec = new CrossSizeSpec(
				CrossDimensionSpec.CreateExact(childWidth),
				CrossDimensionSpec.CreateUnspecified());
			for (int i = 0; i < Children.Length; i++)
			{
				if (IsChildVisible(i))
				{
					var child = Children[i];
					visibleChildCount++;

					if (_firstVisibleChildIsFiller == null)
					{
						_firstVisibleChildIsFiller = child.IsFiller;
					}

					// Non-fillers and children with ratio 0 are measured now; fillers only add to
					// the ratio total and the minimum ratio.
					if(ratios[i] == 0 || !child.IsFiller)
					{
						child.Measure(childMeasureSpec);
						occupiedHeight += child.Size.Height;
					}
					else
					{
						totalRatioForFillerViews += ratios[i];
						minRatioForFillerViews = Math.Min(ratios[i], minRatioForFillerViews);
					}
					_lastVisibleChildIsFiller = child.IsFiller;
				}
			}

			// Calculate the height that is available to the filler views
			var totalVerticalSpacing = CalculateTotalVerticalSpacing(visibleChildCount);
			if (_firstVisibleChildIsFiller != true)
			{
				totalVerticalSpacing += TopPadding;
			}
			if (_lastVisibleChildIsFiller != true)
			{
				totalVerticalSpacing += BottomPadding;
			}
			var heightForFillerViews = visibleSize.Height - totalVerticalSpacing - occupiedHeight;

			// Check if the calculated height is sufficient.
			_fillerViewsAreNested = false;
			// Example: 660 left for fillers with ratios 1 and 2 gives the smallest one 660 × 1 / 3
			// = 220, which passes. With 160 left it would get about 53, so heightForFillerViews
			// becomes 300 × 3 / 1 = 900 and the fillers get 300 and 600.
			if (visibleSize.Height > 0 && // otherwise the following test would fire if no vertical space is available
				totalRatioForFillerViews > 0 &&
				minRatioForFillerViews > 0 && minRatioForFillerViews < int.MaxValue &&
				heightForFillerViews * minRatioForFillerViews / totalRatioForFillerViews < THRESHOLD_MIN_FILLER_HEIGHT)
			{
				_fillerViewsAreNested = true;
				NeedsScroller = true;
				heightForFillerViews = (double)NESTED_FILLER_HEIGHT * totalRatioForFillerViews / minRatioForFillerViews;
			}
			else if (NeedsScroller)
			{
				// ensure that section requests to no longer have a scroller.
				NeedsScroller = false;
			}

			// Measure filler views now that we have all information to measure them correctly
			var resultSize = new CrossSize(childWidth, 0);
			for (int i = 0; i < Children.Length; i++)
			{
				if (IsChildVisible(i))
				{
					var child = Children[i];
					double requiredChildHeight;
					if(ratios[i] == 0 || totalRatioForFillerViews == 0 || !child.IsFiller)
					{
						requiredChildHeight = child.Size.Height;
					}
					else
					{
						// Fillers are measured at the full width, not the width minus padding, to
						// match LayoutWithFillerViews, which shifts them left by LeftPadding.
						requiredChildHeight = Math.Max(0, heightForFillerViews * ratios[i] / totalRatioForFillerViews);
						child.Measure(new CrossSizeSpec(
							CrossDimensionSpec.CreateExact(sizeSpec.WidthSpec.Dimension),
							CrossDimensionSpec.CreateExact(requiredChildHeight)));
					}
					_childSizes[i] = requiredChildHeight;
					resultSize = resultSize.Expand(0, requiredChildHeight);
				}
			}

			return resultSize.Expand(TotalHorizontalPadding, totalVerticalSpacing);
		}

		private void LayoutWithFillerViews(CrossRect rect)
		{
			// Layout measured children, distribute filler view sizes
			var currentPosition = new CrossPoint(LeftPadding, 0);
			if (_firstVisibleChildIsFiller != true)
			{
				currentPosition = currentPosition.Offset(0, TopPadding);
			}
			for (int i = 0; i < Children.Length; i++)
			{
				if (IsChildVisible(i))
				{
					var child = Children[i];
					var height = _childSizes[i];

					// Fillers start at x 0 and, when they allow resizing, span the whole rect
					// width.
					if (child.IsFiller)
					{
						var width = child.AllowsHorizontalResizing ?
							rect.Size.Width :
							child.Size.Width;

						child.Layout(new CrossRect(
							currentPosition.Offset(-LeftPadding, 0),
							new CrossSize(width, height)));
					}
					else
					{
						var width = child.AllowsHorizontalResizing ?
							rect.Size.Width - TotalHorizontalPadding :
							child.Size.Width;
						child.Layout(new CrossRect(currentPosition, new CrossSize(width, height)));
					}

					currentPosition = currentPosition.Offset(0, height + Spacing);
				}
			}
		}

		#endregion

		/// <summary>
		/// Ratios is used only when it has one entry per child; otherwise each filler weighs 1 and
		/// every other child 0.
		/// </summary>
		private int[] CalculateRatios()
		{
			if(Ratios != null && Ratios.Length == Children.Length)
			{
				return Ratios;
			}
			var ratios = new int[Children.Length];
			for(int i = 0; i < Children.Length; i++)
			{
				ratios[i] = Children[i].IsFiller ? 1 : 0;
			}
			return ratios;
		}

		/// <summary>
		/// Routes the base class's visibility checks through the same rule, so measure and layout
		/// agree on which children count.
		/// </summary>
		protected override bool IsChildVisible(ICrossView child, int childIndex)
		{
			return IsChildVisible(childIndex);
		}

		private bool IsChildVisible(int childIndex)
		{
			var child = Children[childIndex];
			// A child counts only if it is visible and is not a filler given ratio 0; children
			// past the end of Ratios are never hidden by it.
			return child.IsVisible && (Ratios == null || (childIndex >= Ratios.Length || Ratios[childIndex] != 0 || !child.IsFiller));
		}

		private double CalculateTotalVerticalSpacing(int visibleChildCount)
		{
			// Spacing lies only between children: 4 visible children with Spacing 8 need 24, and 0
			// or 1 children need none.
			if (visibleChildCount <= 1)
			{
				return 0;
			}
			else
			{
				return (visibleChildCount - 1) * Spacing;
			}
		}

		#endregion
	}
}
