/*
 * Lays out and draws a headline made of a caption, a description below it and a set of colored
 * badges. Setting Caption, Description or Badges invalidates the size. Measure then computes and
 * stores the caption, description and badge rectangles, and Draw paints from those stored
 * rectangles, so Measure must run before Draw after each change. Text is stacked on the left,
 * starting at GetLeftStartingPosition. Badges fill rows beside the text, wrap into further rows,
 * and move below the text when a badge cannot fit beside it; each row is right-aligned to the
 * content edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary.Badges;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Drawing.Colors;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary
{
    public class HeadlineRenderer : ViewRendererBase, IBindableRenderer
    {
        /// <summary>
        /// Holds one badge's text and background color, copied when Badges is assigned, plus the
        /// rectangle placed by the layout pass.
        /// </summary>
        private class HeadlineRenderableBadge
        {
            private const double MINIMUM_CONTRAST_RATIO = 1.5;

            public HeadlineRenderableBadge(string text, Color backgroundColor)
            {
                Text = text;
                BackgroundColor = backgroundColor;
                // The text color is computed once here from the background, the light and dark
                // badge text colors and a 1.5 ratio, so it changes only when the badges are
                // rebuilt.
                TextColor = BackgroundColor.SelectForegroundColorConsideringMinimumContast(Colors.RecordSummaryBadgeLightTextColor, MINIMUM_CONTRAST_RATIO, Colors.RecordSummaryBadgeDarkTextColor);
            }

            public string Text { get; }

            public Color TextColor { get; }

            public Color BackgroundColor { get; }

            /// <summary>
            /// Written during Measure by CalculateBadgeRects and read by Draw; a badge whose rect
            /// has an empty size is not drawn.
            /// </summary>
            public CrossRect Rect { get; set; }
        }

        private const double CAPTION_FONT_SIZE = 22;
        private const double DESCRIPTION_FONT_SIZE = 18;
        /// <summary>
        /// Used as the vertical gap between caption and description, and added only when both are
        /// present.
        /// </summary>
        private const int CAPTION_DESCRIPTION_HORIZONTAL_SPACE = 5;


        /// <summary>
        /// Rebuilt from Badges on every assignment; its indices are the ones RightAlignBadges
        /// shifts.
        /// </summary>
        private readonly List<HeadlineRenderableBadge> _badgeList = new List<HeadlineRenderableBadge>();

        private string _caption;
        private string _description;
        private CrossRect _captionRect;
        private CrossRect _descriptionRect;
        private IEnumerable<IBadgeViewModel> _badges;

        /// <summary>
        /// Shared by badge measuring and drawing, so the drawn text matches the measured width.
        /// </summary>
        private readonly CrossFont _badgeFont = CrossFont.Create(14);

        private bool HasCaption => !string.IsNullOrEmpty(Caption);
        private bool HasDescription => !string.IsNullOrEmpty(Description);

        public override Color BackgroundColor { get; } = Colors.RecordSummaryBackgroundColor;

        public string Caption
        {
            get => _caption;
            set
            {
                // An unchanged value returns early and does not trigger a new layout.
                if (_caption == value)
                {
                    return;
                }

                _caption = value;
                InvalidateSize();
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (_description == value)
                {
                    return;
                }

                _description = value;
                InvalidateSize();
            }
        }

        public IEnumerable<IBadgeViewModel> Badges
        {
            get => _badges;
            set
            {
                // There is no equality check, so every assignment rebuilds the list, even for the
                // same sequence, whose lazy contents may differ on re-enumeration.
                _badges = value;

                UpdateBadges();
                InvalidateSize();
            }
        }

        /// <summary>
        /// Binds Caption to Title, Description to SubTitle and Badges to Badges of the view model;
        /// Apply runs after all three bindings are declared.
        /// </summary>
        public virtual void CreateBindings(IRendererBindingFactory bindingFactory)
        {
            var bindingSet = bindingFactory.CreateBindingSet<HeadlineRenderer, HeadlineViewModel>();

            bindingSet.Bind(renderer => renderer.Caption, viewModel => viewModel.Title);
            bindingSet.Bind(renderer => renderer.Description, viewModel => viewModel.SubTitle);
            bindingSet.Bind(renderer => renderer.Badges, viewModel => viewModel.Badges);

            bindingSet.Apply();
        }

        public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
        {
            double contentLeft = GetLeftStartingPosition();
            double contentRight = sizeSpec.WidthSpec.Dimension;
            var availableWidth = contentRight - contentLeft;
            // Text is measured first because the badge layout needs its width to know how much
            // room is left beside it, and its height to know where a lower badge section starts.
            var textSize = CalculateTextRects(measuringCanvas, availableWidth);

            var maxBadgeHeight = CalculateBadgeRects(measuringCanvas, contentLeft, contentRight, textSize);
            var maxContentHeight = Math.Max(textSize.Height, maxBadgeHeight);

            // With no text and no drawable badges, the renderer takes no space, even when
            // GetLeftHeight is nonzero.
            if (maxContentHeight == 0)
            {
                return CrossSize.Empty;
            }

            // The width is the full offered width; the height is at least GetLeftHeight.
            return new CrossSize(sizeSpec.WidthSpec.Dimension, Math.Max(GetLeftHeight(), maxContentHeight));
        }

        protected virtual bool IsEmpty()
        {
            // Badges are counted from the bound sequence, not from the list, so a badge with empty
            // text still makes this false.
            return !HasCaption && !HasDescription && (Badges == null || !Badges.Any());
        }

        private CrossSize CalculateTextRects(ICrossMeasuringCanvas measuringCanvas, double availableWidth)
        {
            if (string.IsNullOrEmpty(Caption) && string.IsNullOrEmpty(Description))
            {
                return CrossSize.Empty;
            }

            double left = GetLeftStartingPosition();
            // The gap applies only when both texts exist. With a 30-high caption and a 20-high
            // description, the height is 30 + 5 + 20 = 55.
            var textSpeaceVertical = HasCaption && HasDescription
                ? CAPTION_DESCRIPTION_HORIZONTAL_SPACE
                : 0;

            _captionRect = MeasureText(measuringCanvas, Caption, left, 0, availableWidth, CAPTION_FONT_SIZE);
            // An empty caption measures as a zero rect, so a lone description starts at top 0.
            double descriptionTopPos = _captionRect.Height + textSpeaceVertical;

            _descriptionRect = MeasureText(measuringCanvas, Description, left, descriptionTopPos, availableWidth, DESCRIPTION_FONT_SIZE);
            double height = _captionRect.Height + textSpeaceVertical + _descriptionRect.Height;

            // The width is that of the wider text; it decides how much row space the badges get
            // beside it.
            return new CrossSize(Math.Max(_captionRect.Width, _descriptionRect.Width), height);
        }

        /// <summary>
        /// Subclasses can indent the content here; text and badges start at this x, and the width
        /// available to them shrinks by the same amount.
        /// </summary>
        protected virtual double GetLeftStartingPosition()
        {
            return 0;
        }

        /// <summary>
        /// Subclasses can set a minimum height here; Measure applies it only when the headline has
        /// content.
        /// </summary>
        protected virtual double GetLeftHeight()
        {
            return 0;
        }

        public override void Draw(ICrossCanvas canvas)
        {
            if (HasCaption)
            {
                // The font sizes here match those used in CalculateTextRects, so the text fills
                // the rect that was measured for it.
                canvas.DrawText(Caption, _captionRect,
                   CrossFont.Create(CAPTION_FONT_SIZE),
                   Colors.RecordSummaryCaptionColor,
                   CrossTextHorizontalAlignment.Left,
                   CrossTextVerticalAlignment.Top,
                   (CrossTextOptions.WordWrap | CrossTextOptions.Ellipsize));
            }

            if (HasDescription)
            {
                canvas.DrawText(Description, _descriptionRect,
                   CrossFont.Create(DESCRIPTION_FONT_SIZE),
                   Colors.RecordSummaryDescriptionColor,
                   CrossTextHorizontalAlignment.Left,
                   CrossTextVerticalAlignment.Top,
                   (CrossTextOptions.WordWrap | CrossTextOptions.Ellipsize));
            }

            foreach (var badge in _badgeList)
            {
                // Badges with empty text or an empty measured size were given an empty rect and
                // are skipped.
                if (badge.Rect.Size.IsEmpty)
                {
                    continue;
                }

                canvas.DrawRectangle(badge.Rect, CrossPen.Clear, CrossBrush.CreateSolid(badge.BackgroundColor));
                canvas.DrawText(
                    badge.Text,
                    badge.Rect,
                    _badgeFont,
                    badge.TextColor,
                    CrossTextHorizontalAlignment.Center,
                    CrossTextVerticalAlignment.Middle,
                    CrossTextOptions.None);
            }
        }

        private CrossRect MeasureText(ICrossMeasuringCanvas measuringCanvas, string text, double left, double top, double availableTextWidth, double fontSize)
        {
            // Empty text yields a zero rect at the origin, so it adds no height to the stacking.
            if (string.IsNullOrEmpty(text))
            {
                return new CrossRect(0, 0, 0, 0);
            }

            var firstPosition = new CrossPoint(left, top);
            // The text wraps within availableTextWidth, so the measured height grows with the
            // number of lines.
            var textSize = measuringCanvas.MeasureText(text, CrossFont.Create(fontSize), availableTextWidth);
            return new CrossRect(firstPosition, textSize);
        }

        private void UpdateBadges()
        {
            // Text and color are copied now, so later changes to a badge reach the renderer only
            // when Badges is assigned again.
            _badgeList.Clear();

            foreach (var badge in _badges ?? Enumerable.Empty<IBadgeViewModel>())
            {
                _badgeList.Add(new HeadlineRenderableBadge(
                    badge.Text,
                    badge.BackgroundColor));
            }
        }

        private double CalculateBadgeRects(ICrossMeasuringCanvas measuringCanvas, double contentLeft, double contentRight, CrossSize textSize)
        {
            if (!_badgeList.Any())
            {
                return 0;
            }

            // Without text, badges use the full width from the first row. Otherwise the first rows
            // sit beside the text, in the width it leaves free.
            bool badgesInNewSection = textSize.IsEmpty;
            double spaceForBadges = contentRight - contentLeft;
            if (!badgesInNewSection)
            {
                // Example: with a width of 300, a text width of 100 and a title-badge spacing of
                // 10, badges get 190, and the first row starts at x 110.
                spaceForBadges -= textSize.Width + Dimensions.RecordSummaryTitleBadgeHorizontalSpacing;
            }

            double previousRowHeight = 0;

            // currentLeft is the x for the next badge and includes the spacing after the last
            // badge placed.
            double currentLeft = contentRight - spaceForBadges;

            void RightAlignBadges(int fromIndex, int toIndex)
            {
                // Since currentLeft already includes one trailing spacing, adding it back makes
                // the offset equal contentRight minus the row's right edge. Example: 80-wide
                // badges with spacing 6 placed at 110 and 196 leave currentLeft at 282; the offset
                // is 300 - 282 + 6 = 24, which moves them to 134 and 220, so the last one ends at
                // 300. An empty range does nothing.
                double offset = contentRight - (currentLeft) + Dimensions.RecordSummaryBadgeSpacing;
                for (int index = fromIndex; index <= toIndex; index++)
                {
                    _badgeList[index].Rect = _badgeList[index].Rect.Offset(offset, 0);
                }
            }

            // Badge text is capped at the full content width minus both paddings, so a badge fits
            // the width of a full row.
            double maxTextWidth = contentRight - contentLeft - (Dimensions.RecordSummaryBadgeHorizontalPadding * 2);

            int firstBadgeInRow = 0;
            for (int index = 0; index < _badgeList.Count; index++)
            {
                var renderableBadge = _badgeList[index];
                CrossSize size = CalculateBadgeSize(measuringCanvas, renderableBadge, maxTextWidth);
                if (size.IsEmpty)
                {
                    renderableBadge.Rect = new CrossRect();
                    continue;
                }

                // A badge that would pass the right edge closes the current row, and that row is
                // right-aligned before the next row starts.
                if (currentLeft + size.Width > contentRight)
                {
                    RightAlignBadges(firstBadgeInRow, index - 1);

                    firstBadgeInRow = index;
                    // A badge wider than the space beside the text cannot fit there on any row, so
                    // the layout switches to full-width rows. The new row starts at the lower of
                    // two positions: below the previous badge row, or below the text plus the
                    // vertical spacing.
                    if (size.Width > spaceForBadges && !badgesInNewSection)
                    {
                        badgesInNewSection = true;
                        spaceForBadges = contentRight - contentLeft;
                        previousRowHeight = Math.Max(
                            previousRowHeight + Dimensions.RecordSummaryBadgeHeight + Dimensions.RecordSummaryBadgeSpacing,
                            textSize.Height + Dimensions.RecordSummaryTitleBadgeVerticalSpacing);
                    }
                    else
                    {
                        previousRowHeight += Dimensions.RecordSummaryBadgeHeight + Dimensions.RecordSummaryBadgeSpacing;
                    }

                    // Each new row starts at the left edge of the current section.
                    currentLeft = contentRight - spaceForBadges;
                }

                var topLeft = new CrossPoint(currentLeft, previousRowHeight);
                currentLeft += size.Width + Dimensions.RecordSummaryBadgeSpacing;

                renderableBadge.Rect = new CrossRect(topLeft, size);
            }

            // The last row is not closed inside the loop, so it is aligned here.
            RightAlignBadges(firstBadgeInRow, _badgeList.Count - 1);

            // The content height is the lowest badge bottom, measured from the top of the
            // headline.
            return _badgeList.Max(badge => badge.Rect.Bottom);
        }

        private CrossSize CalculateBadgeSize(ICrossMeasuringCanvas measuringCanvas, HeadlineRenderableBadge badge, double maxTextWidth)
        {
            if (string.IsNullOrEmpty(badge.Text))
            {
                return CrossSize.Empty;
            }

            // The text is measured on a single line within maxTextWidth. The badge width is that
            // text width plus padding on both sides, and its height is fixed whatever the text
            // height.
            var textSize = measuringCanvas.MeasureText(badge.Text, _badgeFont, maxTextWidth, 1, out bool widthExceeded);
            if (textSize.IsEmpty)
            {
                return CrossSize.Empty;
            }

            return new CrossSize(
                textSize.Width + Dimensions.RecordSummaryBadgeHorizontalPadding * 2,
                Dimensions.RecordSummaryBadgeHeight);
        }
    }
}
