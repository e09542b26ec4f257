/*
 * Lays out and draws a row in summary form: an optional icon at the left, caption text above
 * description text, and an optional navigation arrow at the right. Measure derives the layout from
 * the offered width and from both texts measured up to two lines each. It stores the icon,
 * caption, description and arrow rectangles in fields. Draw and IsRowIconLocation only read those
 * fields, so Measure must run first with the same values and icon. Otherwise they use stale or
 * absent rectangles.
 */
using System;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Rendering.Canvas;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    public class TableRowSummaryRenderer
    {
        private const double MARGIN = 8;                        // margin between window border and content
        private const double NAVIGATEABLE_ARROW_SIZE = 32;      // width/height of arrow rect in navigatable rows
        private const double SPACING_ICON_CAPTION = 16;         // x-space between icon and caption
        private const double SPACING_CAPTION_DESCRIPTION = 2;   // y-space between caption and description
        private const double MIN_CONTENT_HEIGHT = 40;            // min height of text content

        /// <summary>
        /// Shared arrow image for every instance of this type.
        /// </summary>
        private static readonly ICrossImage NavigateArrow = CrossImage.FromResource("ic_arrow");
        private const int MAX_LINES = 2;

        /// <summary>
        /// Layout from the last Measure; null means that element is absent and is neither drawn nor
        /// hit.
        /// </summary>
        private CrossRect? _iconRect;
        private CrossRect? _captionRect;
        private CrossRect? _descriptionRect;
        private CrossRect? _arrowRect;

        public CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec, ITableRowValues values, ICrossImage icon, bool isNavigateable)
        {
            // calculate preliminary bounds
            CrossSize boundsSize = new CrossSize(sizeSpec.WidthSpec.Dimension, 0);
            // Height starts at zero and is set only after both texts have been measured.
            var boundsRect = new CrossRect(CrossPoint.Origin, boundsSize);

            // The icon block and the arrow width are taken out of the text area so the text wraps
            // within the space left between them.
            var renderRect = boundsRect.Shrink(MARGIN, 0);

            if (icon != null)
            {
                renderRect = renderRect.Shrink(left: Base.Resource.Dimensions.ListIconSize + SPACING_ICON_CAPTION);
            }

            if (isNavigateable)
            {
                renderRect = renderRect.Shrink(right: NAVIGATEABLE_ARROW_SIZE);
            }

            // measure text

            CrossSize captionSize = MeasureStringWithLimit(values.Caption, CrossFontSize.Normal, measuringCanvas, renderRect);
            // Both texts use the same width limit and at most MAX_LINES lines each.
            CrossSize descriptionSize = MeasureStringWithLimit(values.Description, CrossFontSize.Small, measuringCanvas, renderRect);

            // height is sum of:
            // - caption height
            // - description height
            // - spacing between caption and description
            renderRect = renderRect.Expand(bottom: captionSize.Height + descriptionSize.Height);

            // The gap is added only when both texts are present, so a single text adds no spacing.
            if (captionSize.Height > 0 && descriptionSize.Height > 0)
            {
                renderRect = renderRect.Expand(bottom: SPACING_CAPTION_DESCRIPTION);
            }

            // Use a minimum height for content rect (don't shrink bounds on empty text views).
            double contentHeight = Math.Max(MIN_CONTENT_HEIGHT, renderRect.Height);

            // apply final size
            boundsRect = new CrossRect(boundsRect.Origin, new CrossSize(boundsRect.Width, contentHeight + SPACING_ICON_CAPTION));
            // SPACING_ICON_CAPTION is also added to the height as vertical padding. For example, a
            // caption of height 20 and a description of height 15 give 20+15+2=37, raised to 40,
            // for a final height of 56; the text block is then centred vertically in that height.
            renderRect = boundsRect.Align(renderRect, vertical: CrossVerticalAlignment.Middle);

            // The icon is placed at the bounds origin offset by MARGIN, not centred vertically
            // like the text.
            _iconRect = icon != null ? new CrossRect(boundsRect.Origin.Offset(MARGIN), new CrossSize(Base.Resource.Dimensions.ListIconSize)) : (CrossRect?)null;
            // The arrow is sized by ListIconSize, while NAVIGATEABLE_ARROW_SIZE only sets the
            // width reserved from the text area.
            _arrowRect = isNavigateable ? boundsRect.Align(new CrossSize(Base.Resource.Dimensions.ListIconSize), CrossHorizontalAlignment.Right, -8, CrossVerticalAlignment.Middle) : (CrossRect?)null;
            // The caption sits at the top of the centred text block at its measured size.
            _captionRect = captionSize.Height > 0 ? new CrossRect(renderRect.Origin, captionSize) : (CrossRect?)null;
            // The description is anchored to the bottom of the text block, which leaves the
            // spacing gap between it and the caption.
            _descriptionRect = descriptionSize.Height > 0 ? new CrossRect(renderRect.BottomLeft.Offset(0, -descriptionSize.Height), descriptionSize) : (CrossRect?)null;

            return boundsRect.Size;
        }

        /// <summary>
        /// Draws from the stored rectangles. The icon argument is drawn only if an icon rectangle
        /// was set during Measure.
        /// </summary>
        public void Draw(ICrossCanvas canvas, ITableRowValues values, ICrossImage icon, ICrossImage overlayIcon, float overlayIconTransparency, bool deactivated)
        {

            if (_iconRect != null)
            {
                canvas.DrawImage(icon, _iconRect.Value, CrossImageScaling.AspectFit);
            }

            // The overlay is drawn only on top of an icon rectangle, at its bottom-left with the
            // same -4 and 4 offsets as in the columns layout.
            if (overlayIcon != null && _iconRect != null)
            {
                CrossRect overlayIconRect = _iconRect.Value.Align(new CrossSize(Base.Resource.Dimensions.ListItemOverlayIconSize), CrossHorizontalAlignment.Left, -4, CrossVerticalAlignment.Bottom, 4);
                canvas.DrawImage(overlayIcon, overlayIconRect, CrossImageScaling.AspectFit, overlayIconTransparency);
            }

            // draw texts
            CrossTextOptions textOptions = CrossTextOptions.WordWrap | CrossTextOptions.Ellipsize;
            
            // Deactivated rows get strikethrough on both the caption and the description.
            if (deactivated)
            {
                textOptions |= CrossTextOptions.Strikethrough;
            }

            if (_captionRect != null)
            {
                canvas.DrawText(values.Caption, _captionRect.Value, CrossFont.Create(CrossFontSize.Normal), Base.Resource.Colors.ListWidgetItemMainText, CrossTextHorizontalAlignment.Left, CrossTextVerticalAlignment.Top, textOptions);
            }

            if (_descriptionRect != null)
            {
                canvas.DrawText(values.Description, _descriptionRect.Value, CrossFont.Create(CrossFontSize.Small), Base.Resource.Colors.ListWidgetItemSecondaryText, CrossTextHorizontalAlignment.Left, CrossTextVerticalAlignment.Top, textOptions);
            }

            // draw arrow
            if (_arrowRect != null)
            {
                canvas.DrawImage(NavigateArrow, _arrowRect.Value, CrossImageScaling.AspectFit);
            }
        }

        /// <summary>
        /// Answers only from the stored icon rectangle, so it returns false before any Measure and
        /// for rows without an icon.
        /// </summary>
        public bool IsRowIconLocation(CrossPoint location)
        {
            if (_iconRect != null)
            {
                return _iconRect.Value.Contains(location);
            }

            return false;
        }

        #region Utils

        /// <summary>
        /// Null or empty text skips measuring and returns an empty size. The truncation flag from
        /// the measuring canvas is read into a local and not used.
        /// </summary>
        private CrossSize MeasureStringWithLimit(string text, CrossFontSize fontSize, ICrossMeasuringCanvas measuringCanvas, CrossRect renderRect)
        {
            if (string.IsNullOrEmpty(text))
            {
                return CrossSize.Empty;
            }

            bool wasTruncated;
            return measuringCanvas.MeasureText(text, CrossFont.Create(fontSize), renderRect.Width, MAX_LINES, out wasTruncated);
        }

        #endregion
    }
}
