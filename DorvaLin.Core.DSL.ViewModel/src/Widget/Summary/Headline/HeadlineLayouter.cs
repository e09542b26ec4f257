/*
 * Lays out a record summary headline: an optional icon and progress indicator on the left, a title
 * and subtitle stacked beside them, and badges aligned to the right edge or dropped below. Measure
 * clears five cached rectangles and recomputes them, passing running positions such as contentLeft
 * and titlesHeight between helpers by ref. Layout then places each child that has a cached
 * rectangle and is visible, so Measure must run before Layout. Title children are matched by
 * reference to TitleWidgetViewModel and SubtitleWidgetViewModel, so those must be set before
 * measuring.
 */
using System.Linq;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary.Badges;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary.Progress;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary.RecordIcon;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Widget.Container.Layouter;
using System;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary.Headline
{
	public class HeadlineLayouter : LayouterBase
	{
		/// <summary>
		/// Minimum width left for the titles beside the left children; if less remains, the titles
		/// restart under them.
		/// </summary>
		private const int HEADLINE_MIN_WIDTH = 100;
		/// <summary>
		/// Minimum width for badges beside the titles; if less remains, the badges move without a
		/// trial measure.
		/// </summary>
		private const int BADGES_MIN_WIDTH = 64;

        /// <summary>
        /// Written by Measure and read by Layout; null means the child was not found, and Layout
        /// skips it.
        /// </summary>
        private CrossRect? _iconRect = null;
        private CrossRect? _progressRect = null;
        private CrossRect? _titleRect = null;
        private CrossRect? _subtitleRect = null;
		private CrossRect? _badgesRect = null;

        public WidgetViewModel TitleWidgetViewModel { get; set; }
        public WidgetViewModel SubtitleWidgetViewModel { get; set; }

		public override CrossSize Measure(CrossSizeSpec sizeSpec, CrossSize visibleSize)
		{
			// Returns before the cached rectangles are cleared, so they keep their values from the
			// previous pass.
			if (sizeSpec.WidthSpec.Unspecified)
				return CrossSize.Empty;

            _iconRect = null;
            _progressRect = null;
            _titleRect = null;
            _subtitleRect = null;
			_badgesRect = null;

			// contentLeft is the x where the next child starts. leftChildrenHeight is the height
			// of the last visible left child, since the helper assigns it rather than taking a
			// maximum.
			double contentLeft = 0.0;
			double totalWidth = sizeSpec.WidthSpec.Dimension;
			double leftChildrenHeight = 0.0;

			// ICON
			_iconRect = MeasureNextChildCenterLeft<RecordIconViewModel>(
				Dimensions.RecordSummaryIconSize,
				ref contentLeft,
				ref leftChildrenHeight,
				totalWidth);

			// PROGRESS
			_progressRect = MeasureNextChildCenterLeft<ScriptedProgressViewModel>(
				Dimensions.RecordSummaryProgressSize,
				ref contentLeft,
				ref leftChildrenHeight,
				totalWidth);

			bool titlesShouldMoveTowardBadges = false;
			double titlesTop = 0.0;
			double titlesWidth = 0.0;
			double titlesHeight = 0.0;

			// If less than HEADLINE_MIN_WIDTH space is left for the headline,
			// move it below the left children.
			if ((totalWidth - contentLeft) < HEADLINE_MIN_WIDTH && leftChildrenHeight > 0.0)
			{
				contentLeft = 0.0;
				titlesTop = leftChildrenHeight + Dimensions.RecordSummaryHeadlineChildrenSpacing;
				titlesShouldMoveTowardBadges = true;
			}

			// TITLE
			_titleRect = MeasureNextChildTopInParallel(
				true,
				ref contentLeft,
				ref titlesTop,
				ref titlesWidth,
				ref titlesHeight,
				totalWidth);

			// SUBTITLE
			_subtitleRect = MeasureNextChildTopInParallel(
				false,
				ref contentLeft,
				ref titlesTop,
				ref titlesWidth,
				ref titlesHeight,
				totalWidth);

			// Totals
			double finalHeight;
			// No titles gives the left children's height, stacked titles add their height to their
			// top, and side-by-side titles take the taller of the two columns.
			if (titlesHeight == 0.0)
				finalHeight = leftChildrenHeight;
			else if (titlesShouldMoveTowardBadges)
				finalHeight = titlesTop + titlesHeight;
			else
				finalHeight = Math.Max(leftChildrenHeight, titlesHeight);

			// BADGES
			bool movedBadges = false;
			ICrossWidgetView badgesWidgetView = FindChildWidgetWithViewModelType<BadgesViewModel>();
			if (badgesWidgetView != null)
			{
				CrossSize badgesChildSize;

				// First try fitting the badges into the space right of the titles.
				double badgesStartX = contentLeft;
				// With no visible titles the badges start right at contentLeft, with no spacing.
				if (titlesWidth > 0.0)
					badgesStartX += titlesWidth + Dimensions.RecordSummaryHeadlineChildrenSpacing;
				double badgesAvailableWidth = totalWidth - badgesStartX;

				if (badgesAvailableWidth < BADGES_MIN_WIDTH)
				{
					movedBadges = true;
				}
				else
				{
					// A trial measure with an unconstrained width gives the badges' natural width,
					// which decides whether they fit.
					badgesChildSize = badgesWidgetView.Measure(new CrossSizeSpec(
						CrossDimensionSpec.CreateUnspecifiedWithSmallestFit(),
						CrossDimensionSpec.CreateUnspecified()));
					if (badgesChildSize.Width > badgesAvailableWidth)
						movedBadges = true;
				}

				if (movedBadges)
				{
					// The moved badges are re-measured against all width from contentLeft to the
					// right edge.
					badgesChildSize = badgesWidgetView.Measure(new CrossSizeSpec(
						CrossDimensionSpec.CreateAtMost(totalWidth - contentLeft),
						CrossDimensionSpec.CreateUnspecified()));

					// Zero-height badges get no rectangle, so Layout skips them.
					if (badgesChildSize.Height > 0.0)
					{
						// With no titles the badges sit at the top; otherwise they go one spacing
						// under the titles, measured from titlesTop plus titlesHeight.
						double badgesTop = titlesHeight > 0.0 ? titlesTop + titlesHeight + Dimensions.RecordSummaryHeadlineChildrenSpacing : titlesHeight;
						// Right-aligned: with totalWidth 300 and badges 80 wide, x is 220.
						_badgesRect = new CrossRect(new CrossPoint(totalWidth - badgesChildSize.Width, badgesTop), badgesChildSize);
						// Hidden badges still get a rectangle but add no height.
						if (badgesWidgetView.IsVisible)
							finalHeight = Math.Max(finalHeight, badgesTop + badgesChildSize.Height);
					}
				}
				else
				{
					badgesChildSize = badgesWidgetView.Measure(new CrossSizeSpec(
						CrossDimensionSpec.CreateAtMost(badgesAvailableWidth),
						CrossDimensionSpec.CreateUnspecified()));
					// Badges beside the titles share their top, y 0.
					_badgesRect = new CrossRect(new CrossPoint(totalWidth - badgesChildSize.Width, 0.0), badgesChildSize);
					if (badgesWidgetView.IsVisible)
						finalHeight = Math.Max(finalHeight, badgesChildSize.Height);
				}
			}

			return new CrossSize(totalWidth, finalHeight);
		}

		/// <summary>
		/// The rect argument is not used; every position comes from the preceding Measure.
		/// </summary>
		public override void Layout(CrossRect rect)
		{
			LayoutNextChild<RecordIconViewModel>(_iconRect);
			LayoutNextChild<ScriptedProgressViewModel>(_progressRect);
            LayoutNextChild(_titleRect, MakeTitleWidgetCondition(true));
            LayoutNextChild(_subtitleRect, MakeTitleWidgetCondition(false));
			LayoutNextChild<BadgesViewModel>(_badgesRect);
		}

        /// <summary>
        /// A null title view model yields a predicate that matches nothing, so that title is never
        /// found and its rectangle stays null.
        /// </summary>
        private Func<WidgetViewModel, bool> MakeTitleWidgetCondition(bool mainTitle)
        {
            var titleViewModel = mainTitle ? TitleWidgetViewModel : SubtitleWidgetViewModel;
            if (titleViewModel == null)
                return _ => false;

            return checkWidgetViewModel => checkWidgetViewModel == titleViewModel;
        }

        public override void OnUnload()
        {
            // Drops the title view model references before the base unload.
            TitleWidgetViewModel = null;
            SubtitleWidgetViewModel = null;

            base.OnUnload();
        }

		/// <summary>
		/// Measures the child as a square of the given size at (contentLeft, 0). Only a visible
		/// child moves contentLeft on by its width plus spacing and sets leftChildrenHeight. A
		/// hidden child still returns a rectangle, and Layout later skips it.
		/// </summary>
		private CrossRect? MeasureNextChildCenterLeft<TViewModel>(
			double size,
			ref double contentLeft,
			ref double leftChildrenHeight,
			double totalWidth)
			where TViewModel : class, IWidgetViewModel
		{
			ICrossWidgetView childWidgetView = FindChildWidgetWithViewModelType<TViewModel>(null);
			if (childWidgetView == null)
				return null;

			CrossSize childSize = childWidgetView.Measure(new CrossSizeSpec(
				CrossDimensionSpec.CreateExact(size),
				CrossDimensionSpec.CreateExact(size)));
			var childRect = new CrossRect(new CrossPoint(contentLeft, 0.0), childSize);

			if (childWidgetView.IsVisible)
			{
				contentLeft += childSize.Width + Dimensions.RecordSummaryHeadlineChildrenSpacing;
				leftChildrenHeight = childSize.Height;
			}

			return childRect;
		}

		/// <summary>
		/// Stacks a title below the earlier titles at contentLeft, limited to the width remaining.
		/// Example: a title 26 high at titlesTop 0 puts the subtitle at y 26 plus the title
		/// spacing. titlesWidth keeps the widest visible title for badge placement.
		/// </summary>
		private CrossRect? MeasureNextChildTopInParallel(
			bool mainTitle,
			ref double contentLeft,
			ref double titlesTop,
			ref double titlesWidth,
			ref double titlesHeight,
			double totalWidth)
		{
			ICrossWidgetView childWidgetView = FindChildWidgetWithViewModelType(MakeTitleWidgetCondition(mainTitle));
			if (childWidgetView == null)
				return null;

			CrossSize childSize = childWidgetView.Measure(new CrossSizeSpec(
				CrossDimensionSpec.CreateAtMost(totalWidth - contentLeft),
				CrossDimensionSpec.CreateUnspecified()));

			// Spacing goes in only when an earlier title already added height, so a lone subtitle
			// starts at titlesTop.
			if (childWidgetView.IsVisible && !childSize.IsEmpty && titlesHeight > 0.0)
				titlesHeight += Dimensions.RecordSummaryHeadlineTitleSpacing;

			var childRect = new CrossRect(new CrossPoint(contentLeft, titlesTop + titlesHeight), childSize);

			if (childWidgetView.IsVisible && !childSize.IsEmpty)
			{
				titlesWidth = Math.Max(titlesWidth, childSize.Width);
				titlesHeight += childSize.Height;
			}

			return childRect;
		}

		/// <summary>
		/// For the title calls, TViewModel is inferred as WidgetViewModel from the condition's
		/// type.
		/// </summary>
		private void LayoutNextChild<TViewModel>(CrossRect? childRect, Func<TViewModel, bool> condition = null)
			where TViewModel : class, IWidgetViewModel
		{
			if (!childRect.HasValue)
				return;

			ICrossWidgetView childWidgetView = FindChildWidgetWithViewModelType(condition);
			if (childWidgetView == null || !childWidgetView.IsVisible)
				return;

			childWidgetView.Layout(childRect.Value);
		}
    }
}
