/*
 * Draws one table row in columns mode and answers hit tests for it. Draw lays the columns out left
 * to right, starting at the configuration's horizontal scroll offset. It skips cells that lie
 * fully off the left edge. When the row navigates, it truncates the cell that overlaps the arrow
 * area and stops at the first cell that starts past it. Each remaining cell is drawn either as an
 * icon or as text, and the arrow is drawn last. Measure returns a fixed row height, and
 * IsRowIconLocation repeats the same offset walk to find icon cells.
 */
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Rendering.Canvas;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    public class TableRowColumnsRenderer
    {
        /// <summary>
        /// Loaded once for the type and shared by every instance; drawn at the right edge of
        /// navigable rows.
        /// </summary>
        private static readonly ICrossImage NavigateArrow = CrossImage.FromResource("ic_arrow");



        /// <summary>
        /// The result never depends on the row's content: width is the offered width spec dimension
        /// and height is always the fixed table row height.
        /// </summary>
        public CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
        {
            return new CrossSize(sizeSpec.WidthSpec.Dimension, Base.Resource.Dimensions.TableRowHeight);
        }

        public void Draw(ICrossCanvas canvas, ITableRowValues values, TableRenderConfiguration configuration, ICrossImage overlayIcon, float overlayIconTransparency, bool isNavigatable, bool deactivated)
        {
            // A missing configuration or column list draws nothing at all, not even the navigation
            // arrow.
            if (configuration?.Columns == null)
            {
                return;
            }

            // Starting at minus the render offset shifts every column left by the scroll amount.
            // For example, with offset 50 a first column of width 120 spans -50..70, so its right
            // part is still visible.
            double currentDisplayOffset = -configuration.RenderOffset;
            // Covers the whole canvas only so the arrow can be aligned against it; it is replaced
            // per column in the loop.
            CrossRect cellRect = new CrossRect(CrossPoint.Origin, canvas.Size);
            // The arrow square is right-aligned and vertically centred in the canvas, using the
            // negated TableArrowRightPadding as its horizontal offset; it is null when the row
            // does not navigate, which disables all arrow clipping below.
            CrossRect? arrowRect = isNavigatable ? cellRect.Align(new CrossSize(Base.Resource.Dimensions.TableArrowWidth), CrossHorizontalAlignment.Right, -Base.Resource.Dimensions.TableArrowRightPadding, CrossVerticalAlignment.Middle) : (CrossRect?)null;

            foreach (ITableColumn column in configuration.Columns)
            {
                // Every cell gets the fixed row height, and column.Width.Value is used directly as
                // the cell width.
                cellRect = new CrossRect(new CrossPoint(currentDisplayOffset, 0), new CrossSize(column.Width.Value, Base.Resource.Dimensions.TableRowHeight));

                // A column that ends left of zero is fully scrolled out. Its width is still added
                // so the following columns keep their positions: at offset -200, a 120-wide column
                // spans -200..-80 and the next starts at -80.
                if (cellRect.Right < 0)
                {
                    currentDisplayOffset += cellRect.Width;
                    continue;
                }

                // if column exceeds arrow column, truncate or break
                if (arrowRect != null)
                {
                    // Columns are in display order, so once a cell starts right of the arrow's
                    // left edge, no later cell can be visible.
                    if (cellRect.Left > arrowRect.Value.Left) break;
                    // A cell straddling the arrow is cut at the arrow's left edge. For example, a
                    // cell spanning 300..420 with the arrow at 380 loses 40 on the right.
                    if (cellRect.Right > arrowRect.Value.Left)
                        cellRect = cellRect.Shrink(0, 0, cellRect.Right - arrowRect.Value.Left);
                }

                // Only TableIconColumn cells get the overlay icon and the list icon size; other
                // icon cells are drawn at size 24 without an overlay.
                if (column.GetIsIcon(values))
                {
                    if (column is TableIconColumn)
                    {
                        DrawIconColumn(canvas, cellRect, column.GetRowIcon(values), overlayIcon, overlayIconTransparency, CrossImageScaling.AspectFit, Base.Resource.Dimensions.ListIconSize);
                        
                    }
                    else
                    {
                        DrawIconColumn(canvas, cellRect, column.GetRowIcon(values), null, 0f, CrossImageScaling.AspectFit, 24);
                    }
                }
                else
                {
                    DrawTextColumn(canvas, cellRect, column.GetRowValue(values), deactivated);
                }

                // Advances by the drawn width, which is the truncated width when the cell was cut
                // at the arrow.
                currentDisplayOffset += cellRect.Width;
            }

            // render arrow 
            if (arrowRect != null)
            {
                // Drawn after all cells, so it sits on top of any cell content near it.
                canvas.DrawImage(NavigateArrow, arrowRect.Value, CrossImageScaling.AspectFit);
            }
        }

        /// <summary>
        /// Draws nothing for a null icon. Otherwise it places a square of iconSize at the cell's
        /// left padding, vertically centred, and draws the overlay only when both the icon and the
        /// overlay are present.
        /// </summary>
        private void DrawIconColumn(ICrossCanvas canvas, CrossRect cellRect, ICrossImage icon, ICrossImage overlayIcon, float overlayIconTransparency, CrossImageScaling scaleMode, double iconSize)
        {
            if (icon == null)
            {
                return;
            }

            CrossRect iconRect = cellRect.Align(new CrossSize(iconSize), CrossHorizontalAlignment.Left, Base.Resource.Dimensions.TableCellLeftPadding, CrossVerticalAlignment.Middle);

            // cancel if cell is to narrow
            if (cellRect.Right < iconRect.Right)
            {
                return;
            }

            canvas.DrawImage(icon, iconRect, scaleMode);

            if (overlayIcon == null)
            {
                return;
            }

            // The overlay sits at the icon's bottom-left, shifted by -4 and 4, and uses the
            // caller's transparency.
            CrossRect overlayIconRect = iconRect.Align(new CrossSize(Base.Resource.Dimensions.ListItemOverlayIconSize), CrossHorizontalAlignment.Left, -4, CrossVerticalAlignment.Bottom, 4);
            canvas.DrawImage(overlayIcon, overlayIconRect, CrossImageScaling.AspectFit, overlayIconTransparency);
        }

        /// <summary>
        /// Null or empty text draws nothing. The text is ellipsized without word wrap and struck
        /// through when the row is deactivated.
        /// </summary>
        private void DrawTextColumn(ICrossCanvas canvas, CrossRect cellRect, string text, bool deactivated)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var options = CrossTextOptions.Ellipsize;

            if (deactivated)
            {
                options |= CrossTextOptions.Strikethrough;
            }

            // Only the left padding is removed; the text may run to the cell's right edge, which
            // is already cut at the arrow.
            CrossRect textRect = cellRect.Shrink(Base.Resource.Dimensions.TableCellLeftPadding, 0.0, 0, 0);
            canvas.DrawText(text, textRect, CrossFont.Create(CrossFontSize.Normal), Base.Resource.Colors.ListWidgetItemMainText, CrossTextHorizontalAlignment.Left, CrossTextVerticalAlignment.Middle, options);
        }

        /// <summary>
        /// Walks the columns like Draw but neither skips scrolled-out cells nor clips at the arrow.
        /// A point therefore matches any TableIconColumn cell rectangle, including one hidden under
        /// the arrow.
        /// </summary>
        public bool IsRowIconLocation(TableRenderConfiguration configuration, CrossPoint location)
        {
            if (configuration?.Columns == null)
            {
                return false;
            }

            double currentDisplayOffset = -configuration.RenderOffset;

            foreach (ITableColumn column in configuration.Columns)
            {
                if (column is TableIconColumn)
                {
                    var cellRect = new CrossRect(new CrossPoint(currentDisplayOffset, 0), new CrossSize(column.Width.Value, Base.Resource.Dimensions.TableRowHeight));

                    if (cellRect.Contains(location))
                    {
                        return true;
                    }
                }

                // The full width is added for every column, icon or not, so each cell lands where
                // Draw placed it unclipped.
                currentDisplayOffset += column.Width.Value;
            }

            return false;
        }
    }
}
