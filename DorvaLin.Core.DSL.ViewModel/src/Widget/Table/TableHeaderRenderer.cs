/*
 * Draws and hit-tests the header row of a table and reads all its state from a
 * TableRenderConfiguration that it shares with the row renderers. Measure reports the usable
 * width, minus the trailing arrow area, through NotifyWidthChangeCommand, and it gives the header
 * a height only in Columns mode. Draw and OnTapped both walk the columns left to right, starting
 * at the negative scroll offset, so a tap maps to the column drawn under it. A sorted column shows
 * its caption, a direction arrow and sometimes a rank number, and CalculateHorizontalScrollbar
 * compares the summed column widths with the list width.
 */
using System;
using System.Linq;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;
using LorleRix.DomainEntity;
using Color = DorvaLin.Core.Base.Resource.Color;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    public class TableHeaderRenderer : ViewRendererBase, ITapInteractiveRenderer
    {
        /// <summary>
        /// Created once and reused for every highlighted header cell.
        /// </summary>
        private static readonly CrossBrush ColumnHighlightBrush = CrossBrush.CreateSolid(Colors.TableWidgetHeaderHighlightColor);

        private readonly TableRenderConfiguration _configuration;

        public override Color BackgroundColor => Colors.TableWidgetHeaderBackground;

        public TableHeaderRenderer(TableRenderConfiguration configuration)
        {
            _configuration = configuration;
        }

        public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
        {
            // With no width to work from, the header takes no space and the width command is not
            // fired.
            if (sizeSpec.WidthSpec.Unspecified)
            {
                return CrossSize.Empty;
            }

            // Clamped at zero. For example, if arrow width plus padding were 50, a 300-wide spec
            // would notify 250 and a 30-wide spec would notify 0.
            var widthSpec = Math.Max(0, sizeSpec.WidthSpec.Dimension - Dimensions.TableArrowWidth - Dimensions.TableArrowRightPadding);
            // Fired on every measure and before the display-mode check, so listeners get the width
            // even when the header collapses.
            _configuration.NotifyWidthChangeCommand?.Execute(widthSpec);
            // Any mode other than Columns keeps the full width but gives the header zero height.
            if (_configuration.DisplayMode != TableDisplayMode.Columns)
            {
                return new CrossSize(sizeSpec.WidthSpec.Dimension, 0);
            }
            return new CrossSize(sizeSpec.WidthSpec.Dimension, Dimensions.TableRowHeight);
        }

        public override void Draw(ICrossCanvas canvas)
        {
            // Columns is used below without a null check, so a null list has to return here.
            if (_configuration.Columns == null || _configuration.DisplayMode == TableDisplayMode.Summary)
            {
                return;
            }

            // Starting left of zero by the scroll offset moves every column. For example, offset
            // 100 with widths 80 and 120 skips the first column (right edge at -20) and draws the
            // second from -20 to 100.
            double columnX = -_configuration.RenderOffset;

            foreach (var column in _configuration.Columns)
            {
                var cellRect = CreateColumnRect(columnX, column.Width.Value);
                // A column lying entirely left of the canvas is not drawn, but x still moves past
                // it so later columns land in the right place.
                if (cellRect.Right < 0)
                {
                    columnX += cellRect.Width;
                    continue;
                }
                else if (cellRect.Left > canvas.Size.Width)
                {
                    // The walk stops at the first column that starts past the canvas width, and
                    // the columns after it are not visited.
                    break;
                }

                DrawColumn(canvas, cellRect, column);

                columnX += column.Width.Value;
            }
        }

        /// <summary>
        /// A sorted column gets its caption, sort arrow and optional rank number laid out left to
        /// right inside the cell; an unsorted column gets only its caption inside the cell
        /// paddings.
        /// </summary>
        private void DrawColumn(ICrossCanvas canvas, CrossRect cellRect, ITableColumn column)
        {
            // The same size-18 regular font is used for measuring and for drawing, so the measured
            // widths match the drawn text.
            CrossFont columnFont = CrossFont.Create(18, CrossFontStyle.Regular);

            if (TryGetOrderingForColumn(column, out var currentColumnOrder, out var currentColumnOrderRankNumber, out var isSingleCustomOrderingColumn))
            {
                // Only a custom ordering with exactly one criterion gets the highlight, and in
                // that case the rank number is left out.
                if (isSingleCustomOrderingColumn)
                {
                    // Highlight background to make clear that this is a custom ordering
                    canvas.DrawRectangle(cellRect, CrossPen.Clear, ColumnHighlightBrush, 0);
                }

                var currentColumnOrderX = cellRect.Left + Dimensions.TableCellLeftPadding;
                var hasRankNumber = !isSingleCustomOrderingColumn;
                // Space kept free after the caption: 20 covers the 8-unit gap and the 12-unit
                // arrow drawn below, plus right padding; a rank adds a 6-unit gap and the width of
                // the rank text.
                var currentColumnOrderMaxWidth = 20 + Dimensions.TableCellRightPadding;
                var currentColumnOrderRankNumberWidth = 0.0;
                if (hasRankNumber)
                {
                    var rankNumberSize = canvas.MeasureText(currentColumnOrderRankNumber, columnFont);
                    currentColumnOrderRankNumberWidth = rankNumberSize.Width;
                    currentColumnOrderMaxWidth += 6 + currentColumnOrderRankNumberWidth;
                }


                // For example, a 150-wide cell with left padding 10 and 40 units kept free leaves
                // 100 for the caption, which is measured on a single line within that width.
                var maxCaptionWidth = cellRect.Width - Dimensions.TableCellLeftPadding
                                                     - currentColumnOrderMaxWidth;

                var captionSize = canvas.MeasureText(column.Caption, columnFont, maxCaptionWidth, 1, out bool ellipsisUsed);
                var captionWidth = captionSize.Width;

                // An empty or fully squeezed caption measures zero wide, and then the arrow starts
                // right at the left padding with no 8-unit gap.
                if (captionWidth > 0)
                {
                    var captionRect = new CrossRect(
                        cellRect.TopLeft.Offset(Dimensions.TableCellLeftPadding, 0),
                        new CrossSize(captionWidth, cellRect.Height));

                    canvas.DrawText(column.Caption, captionRect, columnFont,
                        Colors.TableWidgetHeaderTextColor,
                        CrossTextHorizontalAlignment.Left,
                        CrossTextVerticalAlignment.Middle,
                        CrossTextOptions.NoClip);

                    currentColumnOrderX += captionWidth + 8;
                }

                // The arrow is 6 high and its top sits 3 above the cell's vertical centre, so it
                // is centred vertically.
                var currentColumnOrderArrowPosition = new CrossPoint(currentColumnOrderX, cellRect.Center.Y - 3);
                canvas.DrawPath(
                    CreateSortArrow(currentColumnOrder, currentColumnOrderArrowPosition),
                    CrossPen.Clear,
                    CrossBrush.CreateSolid(Colors.TableWidgetHeaderSortDirectionColor));
                // Moves past the 12-wide arrow before the rank number is placed.
                currentColumnOrderX += 12;

                if (hasRankNumber)
                {
                    // Matches the 6-unit gap that was counted in the width kept free above.
                    currentColumnOrderX += 6;

                    var currentColumnOrderRankNumberRect = new CrossRect(
                        new CrossPoint(currentColumnOrderX, cellRect.Origin.Y),
                        new CrossSize(currentColumnOrderRankNumberWidth, cellRect.Height));

                    canvas.DrawText(currentColumnOrderRankNumber, currentColumnOrderRankNumberRect, columnFont,
                        Colors.TableWidgetHeaderTextColor, CrossTextHorizontalAlignment.Left, CrossTextVerticalAlignment.Middle,
                        options: CrossTextOptions.Ellipsize);
                }
            }
            else
            {
                // For an unsorted column, the caption gets the whole cell minus the left and right
                // padding.
                var textCellRect = cellRect.Shrink(Dimensions.TableCellLeftPadding, 0, Dimensions.TableCellRightPadding, 0);

                canvas.DrawText(column.Caption, textCellRect, columnFont,
                    Colors.TableWidgetHeaderTextColor, CrossTextHorizontalAlignment.Left, CrossTextVerticalAlignment.Middle,
                    options: CrossTextOptions.NoClip);
            }
        }

        /// <summary>
        /// Matches by reference, not by equality, so a column that is not the exact instance held
        /// in the ordering (a Clone with a new width, for example) counts as unsorted.
        /// </summary>
        private bool TryGetOrderingForColumn(ITableColumn column, 
            out SortOrderDirection direction, 
            out string rankNumber, 
            out bool isSingleCustomOrderingColumn)
        {
            // These defaults keep the out values defined when no ordering is set or the column
            // isn't in it.
            direction = SortOrderDirection.Ascending;
            rankNumber = null;
            isSingleCustomOrderingColumn = false;

            var ordering = _configuration.CurrentColumnOrdering
                ?.FirstOrDefault(x => ReferenceEquals(x.Column, column));

            if (ordering == null)
            {
                // Current column is not sorted
                return false;
            }

            direction = ordering.Direction;
            rankNumber = ordering.Rank.ToString();
            // CurrentColumnOrdering cannot be null here, because a matching entry was just found
            // in it.
            isSingleCustomOrderingColumn = _configuration.CurrentColumnOrdering.IsCustom && _configuration.CurrentColumnOrdering.Count == 1;

            return true;
        }

        /// <summary>
        /// Builds a closed triangle 12 wide and 6 high whose top-left corner is at position; it
        /// points up for Ascending and down for any other direction.
        /// </summary>
        private CrossPath CreateSortArrow(SortOrderDirection direction, CrossPoint position)
        {
            if (direction != SortOrderDirection.Ascending)
            {
                return CrossPath.FromPoints(
                    new CrossPoint(position.X, position.Y),
                    new CrossPoint(position.X + 12, position.Y),
                    new CrossPoint(position.X + 6, position.Y + 6),
                    new CrossPoint(position.X, position.Y));
            }
            else
            {
                return CrossPath.FromPoints(
                    new CrossPoint(position.X + 6, position.Y),
                    new CrossPoint(position.X + 12, position.Y + 6),
                    new CrossPoint(position.X, position.Y + 6),
                    new CrossPoint(position.X + 6, position.Y));
            }
        }

        /// <summary>
        /// Uses the same offset walk as Draw. Only the first column whose rect contains the tap is
        /// passed to ColumnTappedCommand, and a tap below the row height or past the last column
        /// does nothing.
        /// </summary>
        public void OnTapped(CrossPoint location)
        {
            if (_configuration.Columns == null || _configuration.DisplayMode == TableDisplayMode.Summary)
            {
                return;
            }

            double columnX = -_configuration.RenderOffset;

            foreach (var column in _configuration.Columns)
            {
                var cellRect = CreateColumnRect(columnX, column.Width.Value);
                if (cellRect.Contains(location))
                {
                    _configuration.ColumnTappedCommand.Execute(column);
                    return;
                }
                columnX += column.Width.Value;
            }
        }

        /// <summary>
        /// Every header cell runs from y 0 to the table row height, both when drawing and when
        /// hit-testing.
        /// </summary>
        private static CrossRect CreateColumnRect(double positionX, double width)
        {
            return new CrossRect(new CrossPoint(positionX, 0), new CrossSize(width, Dimensions.TableRowHeight));
        }

        /// <summary>
        /// The needed width is the sum of all column widths plus the trailing arrow area, and when
        /// the list is narrower, the scrollbar size is the overflow. For example, columns of 200
        /// and 300 with a 50-wide arrow area need 550, so a 500-wide list gives (true, 50).
        /// </summary>
        public (bool needsScrollbar, double scrollbarSize) CalculateHorizontalScrollbar(CrossDimension listWidth)
        {
            if (_configuration.Columns == null || !_configuration.Columns.Any() || _configuration.DisplayMode == TableDisplayMode.Summary)
            {
                return (false, 0);
            }

            var totalWidth = _configuration.Columns.Select(column => column.Width)
                              .Aggregate(0.0, (width1, width2) => (double)(width1 + width2)) +
                          Dimensions.TableArrowWidth + Dimensions.TableArrowRightPadding;

            // A list exactly as wide as the columns needs no scrollbar, because the comparison is
            // strict.
            var res = listWidth.Value < totalWidth ? (true, totalWidth - listWidth) : (false, 0);

            return (res.Item1, (double)res.Item2);
        }
    }
}
