/*
 * Draws a funnel: stacked trapezoid bands, one per nonzero item, each as tall as the item's share
 * of the total, with sides slanting inward at a fixed tilt. DrawChart rejects an empty canvas or
 * data and a negative total. It then lets the base lay out the legend and caps the band height by
 * how far the sides can slant. DrawChartBase walks the items top to bottom, each band starting at
 * the previous band's bottom corners and registered for hit-testing.
 */
using System;
using System.Linq;

using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Canvas;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Chart.Renderers
{
    public partial class FunnelChartRenderer : ChartRendererBase
    {
        private const double MIN_FONT_SIZE = 8;
        /// <summary>
        /// Gap between bands, as a fraction of the chart area height.
        /// </summary>
        private const double ITEM_PADDING_RATIO = 0.01;
        /// <summary>
        /// Share of the width at which the slanting sides stop. It limits the total band height.
        /// </summary>
        private const double LAST_ITEM_WIDTH_RATIO = 0.2;
        /// <summary>
        /// Tilt of each side from vertical, in degrees.
        /// </summary>
        private const double TILT = 20;

        public override void DrawChart(ICrossCanvas canvas)
        {
            // Cleared before the early returns, so a skipped draw leaves FindItem with no stale
            // outlines.
            ClearDrawnItems();

            if (canvas.Size.Width <= 0 || canvas.Size.Height <= 0)
            {
                return;
            }

            var chartItems = ChartData.Items;
            
            if (chartItems == null || !chartItems.Any())
            {
                return;
            }

            var totalValue = (double)chartItems.Sum(item => item.Value);
            
            if (totalValue < 0)
            {
                return;
            }

            // Must run before ChartDrawingAreaRect is read below, because it sets that rectangle.
            base.DrawChart(canvas);

            // For example, height 200 gives gaps of 2. With 5 items, 8 goes to gaps and 192 to
            // bands.
            var pointsPadding = ChartDrawingAreaRect.Height * ITEM_PADDING_RATIO;
            var heightWithoutPadding = ChartDrawingAreaRect.Height - (chartItems.Count - 1) * pointsPadding;

            var width = ChartDrawingAreaRect.Width;
            var lastItemWidth = width * LAST_ITEM_WIDTH_RATIO;
            var differenceInWidth = width - lastItemWidth;
            var halfOfDifferenceInWidth = differenceInWidth * 0.5;
            // For example, width 300 leaves 60 at the bottom and 120 per side. tan 20° ≈ 0.364,
            // which gives about 330, so the 192 from above is used.
            var angleTangent = Math.Tan(TILT * Math.PI/180);
            var maxPossibleHeight = halfOfDifferenceInWidth / angleTangent;

            DrawChartBase(canvas, totalValue, Math.Min(maxPossibleHeight, heightWithoutPadding), pointsPadding, angleTangent);
        }

        private void DrawChartBase(ICrossCanvas canvas, double total, double availableHeight, double itemPadding,
            double angleTangent)
        {
            var chartData = ChartData.Items;

            var currentTopLeft = ChartDrawingAreaRect.TopLeft;
            var currentTopRight = ChartDrawingAreaRect.TopRight;

            // Inset over one gap, so the sides keep the same slope across gaps.
            var sidePadding = angleTangent * itemPadding;

            for (var i = 0; i < chartData.Count; i++)
            {
                // Zero items get no band, no hit area and no label.
                if (chartData[i].Value == decimal.Zero)
                {
                    continue;
                }

                var topLeft = currentTopLeft;
                var topRight = currentTopRight;

                if (i != 0)
                {
                    topLeft = topLeft.Offset(sidePadding, itemPadding);
                    topRight = topRight.Offset(-sidePadding, itemPadding);
                }

                // For example, value 30 of total 120 over 192 gives height 48. Each side then
                // moves in about 17.5.
                var height = availableHeight * (double)chartData[i].Value / total;
                var partialSidePadding = angleTangent * height;

                // Used as the label box width, so the box spans the band's wider top edge.
                var topWidth = topRight.X - topLeft.X;

                var bottomLeft = new CrossPoint(topLeft.X + partialSidePadding, topLeft.Y + height);
                var bottomRight = new CrossPoint(topRight.X - partialSidePadding, topRight.Y + height);

                // The next band starts from this band's bottom corners.
                currentTopLeft = bottomLeft;
                currentTopRight = bottomRight;

                var polygon = new[] { topLeft, topRight, bottomRight, bottomLeft };

                var bar = CrossPath.FromPoints(polygon);

                canvas.DrawPath(bar, CrossPen.Clear, CrossBrush.CreateSolid(chartData[i].FillColor));

                AddDrawnItem(chartData[i], polygon);

                if (ChartData.ShowDataLabel)
                {
                    DrawLabel(canvas, chartData[i].FormattedValue, chartData[i].FillColor, topLeft, topWidth, height);
                }
            }
        }

        /// <summary>
        /// Draws the item's value centred in its funnel band, in a colour readable on the band.
        /// </summary>
        private void DrawLabel(ICrossCanvas canvas, string text, Color fillColor, CrossPoint topLeft, double width, double height)
        {
            var textColor = fillColor.SelectForegroundColorByWebCompatibleLuminance(Colors.ChartDarkTextColor, Colors.ChartLightTextColor);
            canvas.DrawText(text, new CrossRect(topLeft, new CrossSize(width, height)), ValueFont, textColor,
                CrossTextHorizontalAlignment.Center, CrossTextVerticalAlignment.Middle, CrossTextOptions.Ellipsize);
        }
    }
}
