/*
 * Lays out and draws colored text badges for a record summary. Setting Badges, directly or through
 * the binding made in CreateBindings, rebuilds the private badge list with no sizes. Measure then
 * sizes each badge, flows the badges into right-aligned rows and stores a rectangle on each one.
 * Draw paints those stored rectangles, so it shows the layout from the last Measure, and a new
 * Badges value discards all sizes and rectangles.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Drawing.Colors;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary.Badges
{
    public class BadgesRenderer : ViewRendererBase, IBindableRenderer
    {
        private IEnumerable<IBadgeViewModel> _badges;
        private readonly CrossFont _badgeFont = CrossFont.Create(CrossFontSize.Small, CrossFontStyle.Light);

        /// <summary>
        /// Holds one entry per view model from the last Badges value, in the same order, with the
        /// size and rectangle that Measure computes and Draw reads.
        /// </summary>
        private readonly List<RenderableBadge> _badgeList = new List<RenderableBadge>();

        public IEnumerable<IBadgeViewModel> Badges
        {
            get => _badges;
            set
            {
                _badges = value;
                UpdateBadges();
                InvalidateSize();
            }
        }

        public override Color BackgroundColor => Colors.RecordSummaryBackgroundColor;

        public virtual void CreateBindings(IRendererBindingFactory bindingFactory)
        {
            var bindingSet = bindingFactory.CreateBindingSet<BadgesRenderer, BadgesViewModel>();
            // The setter above turns each bound value into a fresh badge list.
            bindingSet.Bind(renderer => renderer.Badges, viewModel => viewModel.Badges);
            bindingSet.Apply();
        }

        public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
        {
            return CalculateBadgeRects(measuringCanvas, sizeSpec.WidthSpec);
        }

        public override void Draw(ICrossCanvas canvas)
        {
            foreach (var badge in _badgeList)
            {
                // Badges whose text is empty or measures as empty are given an empty rectangle
                // during layout, so they take no space and are not drawn.
                if (badge.Rect.Size.IsEmpty)
                {
                    continue;
                }
                canvas.DrawRectangle(badge.Rect, CrossPen.Clear, CrossBrush.CreateSolid(badge.BackgroundColor), 0d);
                canvas.DrawText(badge.Text, badge.Rect, _badgeFont, badge.TextColor, CrossTextHorizontalAlignment.Center, CrossTextVerticalAlignment.Middle, CrossTextOptions.None);
            }
        }

        private void UpdateBadges()
        {
            _badgeList.Clear();
            // A null value yields an empty list, so Measure returns an empty size and Draw paints
            // nothing.
            foreach (var badgeVM in _badges ?? System.Linq.Enumerable.Empty<IBadgeViewModel>())
            {
                _badgeList.Add(new RenderableBadge(badgeVM.Text, badgeVM.BackgroundColor));
            }
        }

        private CrossSize CalculateBadgeRects(ICrossMeasuringCanvas measuringCanvas, CrossDimensionSpec widthSpec)
        {
            if (!System.Linq.Enumerable.Any<RenderableBadge>(_badgeList))
            {
                return CrossSize.Empty;
            }

            // Only badges whose Size is still null are measured, so repeated measure passes reuse
            // sizes until Badges is set again.
            CalculateBadgeSizes(measuringCanvas);

            var totalWidth = 0d;
            // With the smallest fit, the widest badge is used so every badge fits on a line by
            // itself.
            if (widthSpec.Mode == CrossDimensionSpecMode.UnspecifiedSmallestFit)
            {
                totalWidth = System.Linq.Enumerable.Max<RenderableBadge>(_badgeList, (RenderableBadge badge) =>badge.Size?.Width ?? 0d);
            }
            else if (widthSpec.Unspecified)
            {
                // After CalculateBadgeSizes every badge, including an empty one, has a non-null
                // Size. The width is the sum of the widths plus one spacing between each pair.
                var sizedBadgeCount = System.Linq.Enumerable.Count<RenderableBadge>(_badgeList, badge =>badge.Size != null);
                if (sizedBadgeCount > 0)
                {
                    totalWidth = System.Linq.Enumerable.Sum<RenderableBadge>(_badgeList, badge =>badge.Size?.Width ?? 0d) + ((sizedBadgeCount - 1) * Dimensions.RecordSummaryBadgeSpacing);
                }
            }
            else
            {
                totalWidth = widthSpec.Dimension;
            }

            var currentLeft = 0d;
            var currentTop = 0d;

            // Shifts the badges of a finished row right so that the row ends at totalWidth. The
            // function reads currentLeft, so it must run before currentLeft is reset for the next
            // row.
            void RightAlignBadges(int fromIndex, int toIndex)
            {
                // Example: with totalWidth 100, spacing 4 and widths 30 and 40, currentLeft is 78,
                // so the offset is 100 - 78 + 4 = 26. The badges move from 0 and 34 to 26 and 60,
                // and the second ends at 100.
                var leftOffset = totalWidth - currentLeft + Dimensions.RecordSummaryBadgeSpacing;
                for (var j = fromIndex; j <= toIndex; j++)
                {
                    _badgeList[j].Rect = _badgeList[j].Rect.Offset(leftOffset, 0d);
                }
            }

            var lineStartIndex = 0;
            for (var i = 0; i < _badgeList.Count; i++)
            {
                var badge = _badgeList[i];
                if (badge.Size?.IsEmpty ?? true)
                {
                    badge.Rect = new CrossRect();
                    continue;
                }

                var badgeSize = badge.Size.Value;
                // A badge wider than totalWidth is still placed alone on its row. For example,
                // width 70 in a total of 50 gets an offset of 50 - 74 + 4 = -20 and starts left of
                // zero.
                if (currentLeft > 0d && currentLeft + badgeSize.Width > totalWidth)
                {
                    // This runs only when the current line already holds a badge, so no empty
                    // line is started.
                    RightAlignBadges(lineStartIndex, i - 1);
                    lineStartIndex = i;
                    currentTop = currentTop + Dimensions.RecordSummaryBadgeHeight + Dimensions.RecordSummaryBadgeSpacing;
                    currentLeft = 0d;
                }

                var origin = new CrossPoint(currentLeft, currentTop);
                // currentLeft always includes one trailing spacing, which RightAlignBadges adds
                // back.
                currentLeft = currentLeft + (badgeSize.Width + Dimensions.RecordSummaryBadgeSpacing);
                badge.Rect = new CrossRect(origin, badgeSize);
            }

            // The last row is never closed inside the loop, so it is aligned here.
            RightAlignBadges(lineStartIndex, _badgeList.Count - 1);

            // An Exact spec reports the given width. Other modes report the furthest right edge,
            // and the height is the lowest bottom edge.
            return new CrossSize(widthSpec.Mode == CrossDimensionSpecMode.Exact ? totalWidth : System.Linq.Enumerable.Max<RenderableBadge>(_badgeList, badge =>badge.Rect.Right), System.Linq.Enumerable.Max<RenderableBadge>(_badgeList, badge =>badge.Rect.Bottom));
        }

        private void CalculateBadgeSizes(ICrossMeasuringCanvas measuringCanvas)
        {
            foreach (var badge in _badgeList)
            {
                if (badge.Size == null)
                {
                    var badgeSize = CalculateBadgeSize(measuringCanvas, badge.Text);
                    badge.Size = badgeSize;
                }
            }
        }

        private CrossSize CalculateBadgeSize(ICrossMeasuringCanvas measuringCanvas, string text)
        {
            // An empty size here makes the layout skip the badge.
            if (System.String.IsNullOrEmpty(text))
            {
                return CrossSize.Empty;
            }

            var measureSize = measuringCanvas.MeasureText(text, _badgeFont);
            if (measureSize.IsEmpty)
            {
                return CrossSize.Empty;
            }

            // The width is the text width plus padding on both sides, and the height is fixed. For
            // example, text 40 wide with padding 6 gives a width of 52.
            return new CrossSize(measureSize.Width + (Dimensions.RecordSummaryBadgeHorizontalPadding * 2.0d), Dimensions.RecordSummaryBadgeHeight);
        }

        private class RenderableBadge
        {
            private const double MINIMUM_CONTRAST_RATIO = 1.5;

            public string Text { get; }
            public Color TextColor { get; }
            public Color BackgroundColor { get; }
            public CrossSize? Size { get; set; }
            public CrossRect Rect { get; set; }

            public RenderableBadge(string text, Color backgroundColor)
            {
                Text = text;
                BackgroundColor = backgroundColor;
                // The text color is chosen once from the background, between the light and dark
                // badge text colors, using a minimum contrast ratio of 1.5.
                TextColor = BackgroundColor.SelectForegroundColorConsideringMinimumContast(Colors.RecordSummaryBadgeLightTextColor, MINIMUM_CONTRAST_RATIO, Colors.RecordSummaryBadgeDarkTextColor);
            }
        }
    }
}
