/*
 * Draws a pie or, with a nonzero InnerDiameterRatio, a ring, centred in the chart area. Slices
 * start at the top and run clockwise. Each nonzero item gets a slice whose angle is its share of
 * 360°, traced by points on the circle every degree. The outline closes back through the inner arc
 * or the centre, and is then registered for hit-testing, filled and outlined. Optional labels sit
 * on the slice's middle angle at a radius from CalculateLabelPositionOnRadius, which subclasses
 * can override. The font shrinks until the label box lies inside the slice.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Canvas;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Chart.Renderers
{
    public partial class PieChartRenderer : ChartRendererBase
    {
        private const double MIN_FONT_SIZE = 8;
        /// <summary>
        /// The pie label sits at 65% of the outer radius.
        /// </summary>
        private const double LABEL_OFFSET_RATIO = 0.35;
        /// <summary>
        /// Degrees. Y grows downward, so −90 points straight up and increasing angles go clockwise.
        /// </summary>
        private const double START_ANGLE = -90;
        /// <summary>
        /// Degrees between successive points on a slice arc.
        /// </summary>
        private const int ANGLE_INCREMENT = 1;

        /// <summary>
        /// Slices are outlined in the background colour, so neighbouring slices look separated by a
        /// 1-wide line.
        /// </summary>
        private readonly Color _chartItemLineColor = Colors.ChartBackgroundColor;
        
        /// <summary>
        /// Fraction of the outer radius used for the hole. 0, the default for a double, draws a
        /// full pie.
        /// </summary>
        public double InnerDiameterRatio { private get; set; }
        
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

            base.DrawChart(canvas);

            // For example, a 280×180 area gives radius 90, and ratio 0.5 gives an inner radius of
            // 45.
            var radius = Math.Min(ChartDrawingAreaRect.Width, ChartDrawingAreaRect.Height) * 0.5;
            var innerRadius = radius * InnerDiameterRatio;
            var middleX = (ChartDrawingAreaRect.Left + ChartDrawingAreaRect.Right) * 0.5;
            var middleY = (ChartDrawingAreaRect.Top + ChartDrawingAreaRect.Bottom) * 0.5;
            var pieCenterPoint = new CrossPoint(middleX, middleY);
            
            // Carried across slices, so each slice starts exactly where the previous one ended.
            var angle = START_ANGLE;

            foreach (var chartDataItem in chartItems)
            {
                if (chartDataItem.Value == decimal.Zero)
                {
                    continue;
                }
                
                var pointsOnOuterRadius = new List<CrossPoint>();
                var pointsOnInnerRadius = new List<CrossPoint>();
                // For example, value 25 of total 100 gives 90°, so a slice starting at −90 ends at
                // 0.
                var sliceAngle = (double)chartDataItem.Value / totalValue * 360;
                var sliceAngleRadians = sliceAngle * Math.PI / 180;
                var currentEndAngle = angle + sliceAngle;
                var endAngleReached = false;

                var angleRadian = angle * Math.PI / 180;
                var x = pieCenterPoint.X + radius * Math.Cos(angleRadian);
                var y = pieCenterPoint.Y + radius * Math.Sin(angleRadian);
                var point = new CrossPoint(x, y);
                pointsOnOuterRadius.Add(point);

                // The inner arc is traced only when there is a real hole.
                if (innerRadius > double.Epsilon)
                {
                    var xi = pieCenterPoint.X + innerRadius * Math.Cos(angleRadian);
                    var yi = pieCenterPoint.Y + innerRadius * Math.Sin(angleRadian);
                    var innerPoint = new CrossPoint(xi, yi);
                    pointsOnInnerRadius.Add(innerPoint);
                }

                // Steps one degree at a time. When the step reaches or passes the end, the angle
                // is clamped to the end and one last point is added. For example, an end of 0.5
                // gives points at …, 0, 0.5. The angle then equals the next slice's start.
                while (true)
                {
                    if (angle >= currentEndAngle)
                    {
                        angle = currentEndAngle;
                        endAngleReached = true;
                    }

                    angleRadian = angle * Math.PI / 180;
                    x = pieCenterPoint.X + radius * Math.Cos(angleRadian);
                    y = pieCenterPoint.Y + radius * Math.Sin(angleRadian);
                    point = new CrossPoint(x, y);
                    pointsOnOuterRadius.Add(point);

                    if (innerRadius > double.Epsilon)
                    {
                        // yi holds the X value and xi the Y value, so CrossPoint(yi, xi) gets X
                        // then Y, as the outer points do.
                        var yi = pieCenterPoint.X + innerRadius * Math.Cos(angleRadian);
                        var xi = pieCenterPoint.Y + innerRadius * Math.Sin(angleRadian);
                        var innerPoint = new CrossPoint(yi, xi);
                        pointsOnInnerRadius.Add(innerPoint);
                    }

                    if (endAngleReached)
                    {
                        break;
                    }

                    angle += ANGLE_INCREMENT;
                }

                // Without a hole the outline closes through the centre as a wedge. With a hole,
                // the inner arc is reversed so the outline runs forward on the outer arc and back
                // on the inner one without crossing itself.
                if (pointsOnInnerRadius.Count == 0)
                {
                    pointsOnInnerRadius.Add(pieCenterPoint);
                }
                else
                {
                    pointsOnInnerRadius.Reverse();
                }
                
                // Repeats the first outer point so the point list ends where it began.
                pointsOnInnerRadius.Add(pointsOnOuterRadius[0]);
                
                pointsOnOuterRadius.AddRange(pointsOnInnerRadius);

                // The same list is registered, drawn and used for label fitting.
                AddDrawnItem(chartDataItem, pointsOnOuterRadius);

                var sliceArea =
                    CrossPath.FromPoints(pointsOnOuterRadius);

                canvas.DrawPath(sliceArea, CrossPen.Create(_chartItemLineColor, 1),
                    CrossBrush.CreateSolid(chartDataItem.FillColor));

                if (ChartData.ShowDataLabel)
                {
                    // angleRadian is now the slice's end angle. CalculateLabelDrawAreaRect steps
                    // back half the slice from it.
                    DrawLabel(canvas, chartDataItem, innerRadius, radius, angleRadian, sliceAngleRadians,
                        pieCenterPoint, pointsOnOuterRadius);
                }
            }
        }

        /// <summary>
        /// Draws the item's value in the middle of its slice, in a colour readable on the slice. The
        /// font shrinks one point at a time until the label fits inside the slice; a label that
        /// does not fit even at MIN_FONT_SIZE is left out.
        /// </summary>
        private void DrawLabel(ICrossCanvas canvas, ChartDataItem item, double innerRadius, double outerRadius,
            double angleRadian, double sliceAngleRadian, CrossPoint middlePoint, IReadOnlyList<CrossPoint> slicePoints)
        {
            var labelText = item.FormattedValue;
            var textColor = item.FillColor.SelectForegroundColorByWebCompatibleLuminance(Colors.ChartDarkTextColor, Colors.ChartLightTextColor);

            // The box is rebuilt for each size, because centring depends on the measured text. If
            // ValueFont is already smaller than MIN_FONT_SIZE, nothing is tried.
            for (var fontSize = ValueFont.Size; fontSize >= MIN_FONT_SIZE; fontSize--)
            {
                var font = CrossFont.Create(fontSize, ValueFont.Style);
                var labelRect = CreateLabelRectangle(canvas, innerRadius, outerRadius, angleRadian, sliceAngleRadian, middlePoint, labelText, font);
                if (IsRectangleFittingInPath(labelRect, slicePoints))
                {
                    canvas.DrawText(labelText, labelRect, font, textColor, CrossTextHorizontalAlignment.Center, CrossTextVerticalAlignment.Middle);
                    return;
                }
            }
        }

        /// <summary>
        /// Ignores the inner radius. For example, radius 100 places labels at 65.
        /// </summary>
        protected virtual double CalculateLabelPositionOnRadius(double outerRadius, double innerRadius)
        {
            return outerRadius - outerRadius * LABEL_OFFSET_RATIO;
        }

        private CrossRect CreateLabelRectangle(ICrossCanvas canvas, double innerRadius, double outerRadius,
            double angleRadian, double sliceAngleRadian, CrossPoint middlePoint, string labelText, CrossFont font)
        {
            var labelTextSize = canvas.MeasureText(labelText, font);
            return CalculateLabelDrawAreaRect(innerRadius, outerRadius, angleRadian, sliceAngleRadian, middlePoint,
                labelTextSize);
        }

        /// <summary>
        /// A rectangle counts as fitting when all four corners are inside the path. Its edges are
        /// not tested.
        /// </summary>
        private bool IsRectangleFittingInPath(CrossRect rectangle, IReadOnlyList<CrossPoint> pathPoints)
        {
            bool PathContains(CrossPoint point)
            {
                var c = false;
                // j trails i, pairing each vertex with the previous one and closing the last back
                // to the first. The strict comparisons admit only edges that cross the point's
                // row, so horizontal edges never divide by zero. An odd number of crossings to the
                // right of the point means inside.
                for (int i = 0, j = pathPoints.Count - 1; i < pathPoints.Count; j = i++)
                {
                    if ((pathPoints[i].Y > point.Y) != (pathPoints[j].Y > point.Y) &&
                        (point.X < (pathPoints[j].X - pathPoints[i].X) * (point.Y - pathPoints[i].Y) /
                         (pathPoints[j].Y - pathPoints[i].Y) + pathPoints[i].X))
                    {
                        c = !c;
                    }
                }

                return c;
            }

            return PathContains(rectangle.TopLeft) && PathContains(rectangle.TopRight) &&
                   PathContains(rectangle.BottomLeft) && PathContains(rectangle.BottomRight);
        }

        /// <summary>
        /// Centres the box on the point at label radius along the slice's middle angle. For
        /// example, centre (150,100), radius 65 and middle angle −45° give about (196,54). A 40×14
        /// text then starts at about (176,47).
        /// </summary>
        private CrossRect CalculateLabelDrawAreaRect(double innerRadius, double outerRadius,
            double angleRadian, double sliceAngleRadian, CrossPoint middlePoint,
            CrossSize labelDrawAreaSize)
        {
            var labelArea = CalculateLabelPositionOnRadius(outerRadius, innerRadius);

            var labelAngleFromPoint = angleRadian - sliceAngleRadian * 0.5;
            
            var xLabel = middlePoint.X + labelArea * Math.Cos(labelAngleFromPoint) - labelDrawAreaSize.Width * 0.5;
            var yLabel = middlePoint.Y + labelArea * Math.Sin(labelAngleFromPoint) - labelDrawAreaSize.Height * 0.5;

            var labelPoint = new CrossPoint(xLabel, yLabel);

            return new CrossRect(labelPoint, labelDrawAreaSize);
        }
    }
}
