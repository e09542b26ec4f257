/*
 * Draws a pie or donut chart, with each item's slice angle proportional to its share of the sum of
 * all item values. Slices are laid end to end starting at StartAngle. Each slice outline is built
 * from line segments taken every AngleIncrement degrees. It runs along the outer circle and back
 * along an inner circle when InnerDiameterRatio is above zero, or back to the center otherwise.
 * Each slice is filled with the item's color and outlined in white, then labelled with its
 * percentage. The label is drawn only if its box fits inside the slice, and the font is shrunk
 * step by step down to MIN_FONT_SIZE before the label is dropped.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using NGraphics;
using DorvaLin.Core.Drawing.Common;
using DorvaLin.Core.Drawing.Interface;
using DorvaLin.Core.DSL.ViewModel.Widget.Chart;

namespace DorvaLin.Core.Drawing.Chart
{
    public class PieChartRenderer : ChartRendererBase
    {
        /// <summary>
        /// Lower bound for the shrinking label font; no label is drawn if even this size does not
        /// fit.
        /// </summary>
        private const double MIN_FONT_SIZE = 8;
        private readonly Color _chartItemLineColor = Colors.White;
        /// <summary>
        /// Puts labels at 75% of the outer radius with the default label position.
        /// </summary>
        private const double LABEL_OFFSET_RATIO = 0.25;

        /// <summary>
        /// Inner radius as a fraction of the outer radius: 0 draws a full pie, 0.5 a ring half as
        /// thick.
        /// </summary>
        public double InnerDiameterRatio { private get; set; }

        /// <summary>
        /// The angle to start loop from, in degrees
        /// </summary>
        public double StartAngle { private get; set; } = -90F;

        /// <summary>
        /// Determines granularity of curved charts
        /// </summary>
        public int AngleIncrement { private get; set; } = 1;

        public override void DrawChart(INGraphicsCanvas canvas)
        {
            // Nothing is drawn for an empty canvas, no items, or a total of zero or less.
            if (CanvasWidth <= 0F || CanvasHeight <= 0F)
            {
                return;
            }

            var chartItems = ChartData.Items;
            if (chartItems?.Any() != true)
            {
                return;
            }

            var total = (double)chartItems.Sum(item => item.Value);
            if (total <= 0)
            {
                return;
            }
            
            base.DrawChart(canvas);

            // The chart is a circle fitted to the smaller side of the drawing area and centered in
            // it.
            var outerRadius = Math.Min(ChartDrawingAreaRect.Width, ChartDrawingAreaRect.Height) * 0.5F;
            var innerRadius = outerRadius * InnerDiameterRatio;

            var middlePointOfCircleX = (ChartDrawingAreaRect.Left + ChartDrawingAreaRect.Right) * 0.5F;
            var middlePointOfCircleY = (ChartDrawingAreaRect.Top + ChartDrawingAreaRect.Bottom) * 0.5F;
            var middlePoint = new Point(middlePointOfCircleX, middlePointOfCircleY);

            // The angle carries over between items, so each slice starts where the previous one
            // ended.
            var angle = StartAngle;
            foreach (var item in chartItems)
            {

                var circleSlicePoints = new List<PathOp>(); // outer
                var circleSlicePointsInner = new List<PathOp>(); // inner
                // For example values 1 and 3 give a total of 4 and slices of 90 and 270 degrees.
                var sliceAngle = ((double)item.Value / total) * 360F;
                var sliceAngleRadian = sliceAngle * Math.PI / 180d;
                var endAngle = angle + sliceAngle;
                var endReached = false;

                var rad = angle * Math.PI / 180d;

                var x = middlePoint.X + outerRadius * Math.Cos(rad);
                var y = middlePoint.Y + outerRadius * Math.Sin(rad);
                var p = new Point(x, y);

                circleSlicePoints.Add(new MoveTo(p));
                if (innerRadius > double.Epsilon)
                {
                    var x2 = middlePoint.X + innerRadius * Math.Cos(rad);
                    var y2 = middlePoint.Y + innerRadius * Math.Sin(rad);
                    var p2 = new Point(x2, y2);
                    circleSlicePointsInner.Add(new MoveTo(p2));
                }

                // Steps by AngleIncrement until the angle passes the slice end, then clamps to the
                // exact end and adds a final point. For example -90 with a 90.5 degree slice adds
                // points at -90 to 0, then at 0.5.
                while (true)
                {
                    if (angle >= endAngle) // Do this to make curves as round as possible
                    {
                        angle = endAngle; // set end point
                        endReached = true; // this run is the last, stop after this run
                    }

                    rad = angle * Math.PI / 180d;

                    x = middlePoint.X + outerRadius * Math.Cos(rad);
                    y = middlePoint.Y + outerRadius * Math.Sin(rad);
                    p = new Point(x, y);
                    circleSlicePoints.Add(new LineTo(p));

                    if (innerRadius > double.Epsilon)
                    {
                        var x2 = middlePoint.X + innerRadius * Math.Cos(rad);
                        var y2 = middlePoint.Y + innerRadius * Math.Sin(rad);
                        var p2 = new Point(x2, y2);
                        circleSlicePointsInner.Add(new LineTo(p2));
                    }

                    if (endReached) break;

                    angle += AngleIncrement;
                }

                // In a pie the outline returns through the center. In a donut the inner points are
                // reversed so the inner arc runs from the end angle back to the start.
                if (!circleSlicePointsInner.Any())
                {
                    circleSlicePointsInner.Add(new LineTo(middlePoint));
                }
                else
                {
                    circleSlicePointsInner.Reverse();
                }

                // Appends the slice's first operation, the outer start point, after the inner
                // points.
                circleSlicePointsInner.Add(circleSlicePoints[0]);
                // Aliases circleSlicePoints rather than copying it, so AddRange extends that same
                // list.
                var allSlicePoints = circleSlicePoints;
                allSlicePoints.AddRange(circleSlicePointsInner);

                canvas.FillPath(allSlicePoints, item.FillColor.ToNGraphicsColor());
                // Draws a 1-px white outline after filling, which separates neighbouring slices.
                canvas.DrawPath(allSlicePoints, new Pen(_chartItemLineColor, 1), null);

                // After the loop rad holds the slice end angle, from which the label position is
                // derived.
                DrawLabel(canvas, item, total, innerRadius, outerRadius, rad, sliceAngleRadian, middlePoint, allSlicePoints);
            }
        }

        /// <summary>
        /// Virtual so subclasses can place labels differently; this version ignores innerRadius,
        /// e.g. an outer radius of 100 gives 75.
        /// </summary>
        protected virtual double CalculateLabelPositionOnRadius(double outerRadius, double innerRadius)
        {
            return outerRadius - (outerRadius * LABEL_OFFSET_RATIO);
        }

        private void DrawLabel(INGraphicsCanvas canvas, 
            ChartDataItem item, double total, 
            double innerRadius, double outerRadius, 
            double angleRadian, double sliceAngleRadian, 
            Point middlePoint, 
            List<PathOp> allSlicePoints)
        {
            var textColor = item.FillColor.ToNGraphicsColor().CalculateFontColorFromBackgroundColor();

            var ratio = (double)item.Value / total;
            // Percentage with two decimals, e.g. a ratio of 0.25 becomes 25.00% with
            // culture-dependent spacing and symbol.
            var labelText = string.Format("{0:P2}", ratio);

            var labelRect = CreateLabelRectangle(canvas, innerRadius, outerRadius, angleRadian, sliceAngleRadian, middlePoint, labelText, LegendFont);
            var textRect = CreateRectangleForTextDrawing(labelRect.Position.X, labelRect.Position.Y, labelRect.Width, labelRect.Height);

            var sliceElement = new Path(allSlicePoints);
            if (IsRectangleFittingInPath(textRect, sliceElement))
            {
                canvas.DrawText(labelText, textRect, LegendFont, TextAlignment.Left, null, new SolidBrush(textColor));
            }
            else
            {
                // Works on a copy of LegendFont, one point smaller per try, e.g. size 12 tries 11,
                // 10, 9 and 8, then gives up without drawing.
                var adjustableLabelFont = new Font(LegendFont.Name, LegendFont.Size);
                while (adjustableLabelFont.Size > MIN_FONT_SIZE)
                {
                    adjustableLabelFont.Size--;
                    labelRect = CreateLabelRectangle(canvas, innerRadius, outerRadius, angleRadian, sliceAngleRadian, middlePoint, labelText, adjustableLabelFont);
                    textRect = CreateRectangleForTextDrawing(labelRect.Position.X, labelRect.Position.Y, labelRect.Width, labelRect.Height);

                    if (IsRectangleFittingInPath(textRect, sliceElement))
                    {
                        canvas.DrawText(labelText, textRect, adjustableLabelFont, TextAlignment.Left, null, new SolidBrush(textColor));
                        return;
                    }
                }
            }
        }

        private Rect CreateLabelRectangle(INGraphicsCanvas canvas, double innerRadius, double outerRadius, double angleRadian, double sliceAngleRadian, Point middlePoint, string labelText, Font font)
        {
            var measuredText = MeasureText(canvas, labelText, font);
            return CalculateLabelDrawAreaRect(innerRadius, outerRadius, angleRadian, sliceAngleRadian, middlePoint, measuredText);
        }

        private bool IsRectangleFittingInPath(Rect rectangle, Path path)
        {
            // Only the four corners are tested, so a curved slice edge could still cross the
            // rectangle between two corners.
            return path.Contains(rectangle.TopLeft) &&
                   path.Contains(rectangle.TopRight) &&
                   path.Contains(rectangle.BottomLeft) &&
                   path.Contains(rectangle.BottomRight);
        }

        private Rect CalculateLabelDrawAreaRect(double innerRadius, double outerRadius,
                                                              double angleRadian, double sliceAngleRadian, 
                                                              Point middlePoint, Size labelDrawAreaSize)
        {
            var labelPositionOnRadius = CalculateLabelPositionOnRadius(outerRadius, innerRadius);
            // angleRadian is the slice end, so going back half the slice gives its midpoint, e.g.
            // a slice from 0 to 90 degrees is labelled at 45.
            var labelAngleRadian = angleRadian - (sliceAngleRadian * 0.5F);
            // Moves the box back by half its size so the text is centered on the label point.
            var x = middlePoint.X + (labelPositionOnRadius * Math.Cos(labelAngleRadian)) - labelDrawAreaSize.Width * 0.5F;
            var y = middlePoint.Y + (labelPositionOnRadius * Math.Sin(labelAngleRadian)) - labelDrawAreaSize.Height * 0.5F;

            var labelPoint = new Point(x, y);
            return new Rect(labelPoint, labelDrawAreaSize);
        }
    }
}
