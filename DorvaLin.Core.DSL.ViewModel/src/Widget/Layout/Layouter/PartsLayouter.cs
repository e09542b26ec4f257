/*
 * Lays out three named child views from top to bottom (fixed content, part selector and current
 * part) inside Padding on every side. The current part either fills the visible height left by the
 * other two, with no scroller, or keeps its own measured height while the layouter asks for a
 * scroller. Measure stores the fill height in _fillerHeight and Layout reuses it, so Layout relies
 * on a preceding Measure.
 */
using System;
using System.Runtime.CompilerServices;

using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter
{
	public class PartsLayouter
		: LayouterBase
	{
		public const string ViewNameFixedContent = "fixedContent";
		public const string ViewNamePartSelector = "partSelector";
		public const string ViewNameCurrentPart = "currentPart";

		private bool _currentPartNeedsScroller = true;
		private bool _fillCurrentPart;
		private double? _fillerHeight;

		public bool CurrentPartNeedsScroller
		{
			get
			{
				return _currentPartNeedsScroller;
			}
			set
			{
				if (_currentPartNeedsScroller == value) return;
				_currentPartNeedsScroller = value;

				UpdateCurrentPartLayout();
			}
		}

		public bool ReservePartSelectorSpace { get; set; }

		public void UpdateCurrentPartLayout(bool alwaysTriggerLayout = false)
		{
			// Filling is chosen when the current part needs no scroller, or when that view is
			// itself a filler.
			bool fillCurrentPart = CurrentPartNeedsScroller ?
				FindViewByName(ViewNameCurrentPart)?.IsFiller == true : true;

			bool layoutParamsChanged = fillCurrentPart != _fillCurrentPart;
			if (layoutParamsChanged)
			{
				_fillCurrentPart = fillCurrentPart;
				LayoutDependsOnVisibleSize = _fillCurrentPart;
				NeedsScroller = !_fillCurrentPart;
			}

			// A layout pass is triggered only when the fill mode changed, unless the caller forces
			// one.
			if (layoutParamsChanged || alwaysTriggerLayout)
			{
				TriggerLayout();
			}
		}

		public override CrossSize Measure(CrossSizeSpec sizeSpec, CrossSize visibleSize)
		{
			if (sizeSpec.WidthSpec.Unspecified)
			{
				return CrossSize.Empty;
			}

			var childWidth = Math.Max(0, sizeSpec.WidthSpec.Dimension - 2 * Padding);
			var widthSpec = CrossDimensionSpec.CreateExact(childWidth);
			double height = 0;

			Measure(ViewNameFixedContent);
			// With ReservePartSelectorSpace set, a hidden or missing part selector still takes
			// PartSelectorHeight, so the current part keeps its position.
			Measure(ViewNamePartSelector, ReservePartSelectorSpace ? Dimensions.PartSelectorHeight : 0);

			var currentView = FindViewByName(ViewNameCurrentPart);
			if (currentView != null)
			{
				// Example: visible height 800, fixed content and selector 150 tall, Padding 10:
				// 800 − 150 − 20 = 630, minus FormMargin because something sits above; negative
				// results are clamped to 0.
				var availableHeight = visibleSize.Height - height - 2 * Padding;
				if (height > 0) availableHeight -= Dimensions.FormMargin;
				availableHeight = Math.Max(0, availableHeight);

				double childHeight;
				if (_fillCurrentPart)
				{
					_fillerHeight = availableHeight;
					var heightSpec = CrossDimensionSpec.CreateExact(_fillerHeight.Value);
					currentView.Measure(new CrossSizeSpec(widthSpec, heightSpec));
					childHeight = _fillerHeight.Value;
				}
				else
				{
					_fillerHeight = null;
					// Without filling, the remaining height is passed only as a best-fit hint for
					// an unspecified height.
					var heightSpec = availableHeight > 0 ?
						CrossDimensionSpec.CreateUnspecifiedWithBestFitDimension(availableHeight) :
						CrossDimensionSpec.CreateUnspecified();
					currentView.Measure(new CrossSizeSpec(widthSpec, heightSpec));
					childHeight = currentView.Size.Height;
				}
				if (currentView.IsVisible && childHeight > 0)
				{
					if (height > 0) height += Dimensions.FormMargin;
					height += childHeight;
				}
			}

			// Padding is added only around non-empty content, so an empty layouter measures 0
			// high.
			if (height > 0) height += 2 * Padding;
			return new CrossSize(sizeSpec.WidthSpec.Dimension, height);

			void Measure(string childName, double? defaultHeightIfHidden = null)
			{
				var view = FindViewByName(childName);
				if (view != null)
				{
					view.Measure(new CrossSizeSpec(widthSpec, CrossDimensionSpec.CreateUnspecified()));
				}
				if (view == null || !view.IsVisible)
				{
					if (defaultHeightIfHidden != null) height += defaultHeightIfHidden.Value;
				}
				else
				{
					height += view.Size.Height;
				}
			}
		}

		public override void Layout(CrossRect rect)
		{
			var top = Padding;
			var left = Padding;
			var width = Math.Max(0, rect.Width - 2 * Padding);

			Layout(ViewNameFixedContent, false);
			Layout(ViewNamePartSelector, false, ReservePartSelectorSpace ? Dimensions.PartSelectorHeight : 0);
			if (top > Padding) top += Dimensions.MainMargin;
			Layout(ViewNameCurrentPart, _fillCurrentPart);

			// Missing views advance the position by their reserved height; hidden views are still
			// laid out but also advance only by that reserved height.
			void Layout(string childName, bool fill, double defaultHeightIfHidden = 0)
			{
				var view = FindViewByName(childName);
				if (view == null)
				{
					top += defaultHeightIfHidden;
					return;
				}

				double height = fill && _fillerHeight != null ? _fillerHeight.Value : view.Size.Height;
				view.Layout(new CrossRect(left, top, view.AllowsHorizontalResizing ? width : view.Size.Width, height));
				top += !view.IsVisible ? defaultHeightIfHidden : height;
			}
		}
	}
}
