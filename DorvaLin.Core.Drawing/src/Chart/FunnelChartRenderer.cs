/*
 * Draws a funnel: one stacked band per item, with a height proportional to the item's share of the
 * value total and sides sloping inward at a fixed tilt. DrawChart rejects an empty canvas, a
 * missing or empty item list and a non-positive total. It then lets the base class draw the legend
 * and settle ChartDrawingAreaRect, and only after that derives the item gap and funnel height from
 * that rectangle. DrawChartBase walks the items from top to bottom, carrying each band's bottom
 * corners forward as the next band's top, and DrawLabel writes each value centred in its band.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NGraphics;
using DorvaLin.Core.Drawing.Common;
using DorvaLin.Core.DSL.ViewModel.Widget.Chart;
using DorvaLin.Core.Drawing.Interface;

namespace DorvaLin.Core.Drawing.Chart
{
    public class FunnelChartRenderer : ChartRendererBase
    {
        /// <summary>
        /// Target width of the funnel's narrow end, as a fraction of the chart area width.
        /// </summary>
        public double LastItemWidthRatio { get; set; } = 0.2d;

        /// <summary>
        /// Angle of each side from vertical, in degrees; its tangent is the inward shift per unit
        /// of height.
        /// </summary>
        public double Tilt { get; set; } = 20.0d;

        private const double FONT_SIZE_TOLERANCE = 2.0d;

        public override void DrawChart(INGraphicsCanvas canvas)
        {
            if (CanvasWidth <= 0.0d || CanvasHeight <= 0.0d)
            {
                return;
            }
            IReadOnlyList<ChartDataItem> items = ChartData.Items;
            if (items == null || !items.Any())
            {
                return;
            }
            double total = (double)items.Sum((ChartDataItem item) => item.Value);
            // A total of zero or less is stopped here, as every height is divided by it.
            if (total <= 0.0)
            {
                return;
            }
            // Must run before ChartDrawingAreaRect is read, because the legend may shrink it.
            base.DrawChart(canvas);
            double itemPadding = ChartDrawingAreaRect.Height * base.ItemPaddingRatio;
            // Height left for the bands after the gaps between items.
            double availableHeight = ChartDrawingAreaRect.Height - (items.Count - 1) * itemPadding;
            double upperWidth = ChartDrawingAreaRect.Width;
            double lastItemWidth = upperWidth * LastItemWidthRatio;
            double padding = (upperWidth - lastItemWidth) * 0.5d;
            double angleTangent = Math.Tan(Tilt * Math.PI / 180.0);
            // Height at which the sloping sides reach the target narrow width. Example: width 500
            // and ratio 0.2 give a narrow width of 100 and an inset of 200 per side; at 20 degrees
            // tan ≈ 0.364, so about 549. The smaller of this and the available height is used.
            double heightFromTilt = padding / angleTangent;
            DrawChartBase(canvas, total, Math.Min(heightFromTilt, availableHeight), itemPadding, angleTangent);
        }

        private void DrawChartBase(INGraphicsCanvas canvas, double total, double availableHeight, double itemPadding, double angleTangent)
        {
            IReadOnlyList<ChartDataItem> items = ChartData.Items;
            Point currentTopLeft = ChartDrawingAreaRect.TopLeft;
            Point currentTopRight = ChartDrawingAreaRect.TopRight;
            // Each gap also moves both sides inward, by the tilt tangent times the gap height, so
            // the slope continues across gaps.
            double topPadding = angleTangent * itemPadding;
            int i = 0;
            while (i < items.Count)
            {
                Point nextTopLeft = currentTopLeft;
                Point nextTopRight = currentTopRight;
                // The first band starts at the chart area's top corners; each later band starts
                // one gap below the previous band's bottom.
                if (i != 0)
                {
                    nextTopLeft.Y += itemPadding;
                    nextTopLeft.X += topPadding;
                    nextTopRight.Y += itemPadding;
                    nextTopRight.X -= topPadding;
                }
                // Example: a height of 300, a total of 60 and a value of 20 give a band 100 high
                // whose sides each move in by tan × 100, about 36.4 at 20 degrees.
                double h = availableHeight * (double)items[i].Value / total;
                double x = angleTangent * h;
                // Width of the band's top edge, used to centre the label horizontally.
                double width = nextTopRight.X - nextTopLeft.X;
                Point botLeft = new Point(nextTopLeft.X + x, nextTopLeft.Y + h);
                Point botRight = new Point(nextTopRight.X - x, nextTopRight.Y + h);
                currentTopLeft = botLeft;
                currentTopRight = botRight;
                List<PathOp> opPath = new List<PathOp>
                {
                    new MoveTo(nextTopLeft),
                    new LineTo(nextTopRight),
                    new LineTo(botRight),
                    new LineTo(botLeft),
                    new LineTo(nextTopLeft)
                };
                var color = items[i].FillColor.ToNGraphicsColor();
                canvas.FillPath(opPath, color);
                DrawLabel(canvas, items[i].Value.ToString(CultureInfo.CurrentCulture), color, nextTopLeft, width, h);
                i++;
            }
        }

        private Rect CalculateLabelRect(INGraphicsCanvas canvas, string itemValueAsString, Point currentItemTopLeftPoint, double currentItemUpperWidth, double currentItemHeight)
        {
            Size textSize = MeasureText(canvas, itemValueAsString, LegendFont);
            // The label is centred horizontally on the band's top edge and vertically on the
            // band's middle.
            var labelPositionX = currentItemTopLeftPoint.X - (textSize.Width * 0.5) + (currentItemUpperWidth * 0.5);
            var labelPositionY = currentItemTopLeftPoint.Y - (textSize.Height * 0.5) + (currentItemHeight * 0.5);
            return new Rect(labelPositionX, labelPositionY, textSize.Width, textSize.Height);
        }

        private void DrawLabel(INGraphicsCanvas canvas, string label, Color labelColor, Point currentItemTopLeftCorner, double currentItemUpperWidth, double currentItemHeight)
        {
            Rect labelRectangle = CalculateLabelRect(canvas, label, currentItemTopLeftCorner, currentItemUpperWidth, currentItemHeight);
            Rect textRectangleForDrawing = CreateRectangleForTextDrawing(labelRectangle.Position.X, labelRectangle.Position.Y, labelRectangle.Width, labelRectangle.Height);
            // The label is skipped when its rectangle plus 2 is taller than the band.
            if (textRectangleForDrawing.Height + 2.0 > currentItemHeight)
            {
                return;
            }
            // The text colour is derived from the band's fill colour.
            Color contrastColorFromBackgroundColor = labelColor.CalculateFontColorFromBackgroundColor();
            canvas.DrawText(label, textRectangleForDrawing, LegendFont, TextAlignment.Left, null, new SolidBrush(contrastColorFromBackgroundColor));
        }
    }
}
