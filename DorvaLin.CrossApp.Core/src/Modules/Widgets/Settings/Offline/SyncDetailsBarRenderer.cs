/*
 * Draws a fixed-height bar whose width is split among sync sets in proportion to their record
 * counts against a total capacity, then outlines the whole bar with rounded corners. Measure
 * stores the bar rectangle and Draw reads it, so Measure has to run first. The first non-empty set
 * gets a rounded left end. The last gets a rounded right end only when capacity is used up. The
 * rest are plain rectangles laid left to right.
 */
using System.Linq;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Canvas;

namespace DorvaLin.CrossApp.Core.Modules.Widgets.Settings.Offline
{
    public class SyncDetailsBarRenderer : ISyncDetailsRenderableView
    {
        private const int HEIGHT = 24;
        private const int CORNER_RADIUS = 4;
        private const int MIN_SEGMENT_WIDTH_PIXEL = 5;
        private const int BORDER_WIDTH = 1;

        /// <summary>
        /// Set by Measure and read by Draw and both segment helpers; every drawn position derives
        /// from it.
        /// </summary>
        private CrossRect _barRect;

        public int TotalCapacity { get; set; }

        public System.Collections.Generic.IReadOnlyList<SyncSetInfo> Sets { get; set; }

        public CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossPoint position, double contentWidth)
        {
            _barRect = new CrossRect(position, new CrossSize(contentWidth, HEIGHT));

            return _barRect.Size;
        }

        public void Draw(ICrossCanvas canvas)
        {
            var startPosition = _barRect.Left;
            // The border width is taken off so segments end inside the outline.
            var placeableSegmentSize = _barRect.Width - BORDER_WIDTH;
            // Below capacity, a strip of minimum-segment width is held back on the right so free
            // space stays visible and the last set keeps square corners.
            var totalCapacityNotReached = Sets.Sum(item => item.NumRecords) < TotalCapacity;
            // Sets with no records are skipped, so they take no width and cannot become the first
            // or last segment.
            var sets = Sets.Where(s => s.NumRecords > 0).ToArray();

            if (totalCapacityNotReached)
                placeableSegmentSize = placeableSegmentSize - MIN_SEGMENT_WIDTH_PIXEL;

            foreach (var set in sets)
            {
                // For 100 of 200 records the percent is 50; with a 300-wide bar below capacity the
                // placeable width is 294, so the segment is 147 wide.
                var percent = 100 * set.NumRecords / TotalCapacity;
                var size = placeableSegmentSize * percent / 100;

                // Tiny shares are widened to five pixels, and the extra width is taken from the
                // placeable width so later segments shrink to pay for it.
                if (size < MIN_SEGMENT_WIDTH_PIXEL)
                {
                    placeableSegmentSize -= MIN_SEGMENT_WIDTH_PIXEL - size;
                    size = MIN_SEGMENT_WIDTH_PIXEL;
                }

                if (set == sets.First())
                {
                    DrawLeftSegment(canvas, size, set.Color);
                }
                else if (set == sets.Last() && !totalCapacityNotReached)
                {
                    // This segment fills from the running start to the bar's right edge, so
                    // leftover width goes to it regardless of its computed size.
                    DrawRightSegment(canvas, startPosition, set.Color);
                }
                else
                {
                    var rect = new CrossRect(startPosition, _barRect.Top, size, HEIGHT);

                    canvas.DrawRectangle(rect, CrossPen.Clear, CrossBrush.CreateSolid(set.Color));
                }

                // A left segment is drawn from the bar's Left while later segments start at
                // startPosition, which begins at _barRect.Left.
                startPosition += (int)size;
            }

            // The outline is drawn last so it sits on top of the segment fills.
            canvas.DrawRectangle(_barRect, CrossPen.Create(Colors.SyncStatusDialogBarBorderColor), CrossBrush.Clear, CORNER_RADIUS);
        }

        /// <summary>
        /// Fills from the bar's left edge to rightPosition, the segment width, with both left
        /// corners rounded by the outline's radius.
        /// </summary>
        private void DrawLeftSegment(ICrossCanvas canvas, double rightPosition, Color fillColor)
        {
            var topLeft = new CrossPoint(_barRect.Left + 0, _barRect.Top);
            var bottomLeft = new CrossPoint(topLeft.X, topLeft.Y + HEIGHT);
            var topRight = new CrossPoint(topLeft.X + rightPosition, topLeft.Y);
            var bottomRight = new CrossPoint(topLeft.X + rightPosition, topLeft.Y + HEIGHT);

            var path = new CrossPath(new CrossPoint(topLeft.X + CORNER_RADIUS, topLeft.Y));

            path.LineTo(topRight);
            path.LineTo(bottomRight);
            path.LineTo(new CrossPoint(bottomLeft.X + CORNER_RADIUS, bottomLeft.Y));
            path.ArcTo(new CrossPoint(bottomLeft.X + CORNER_RADIUS, bottomLeft.Y - CORNER_RADIUS), CORNER_RADIUS, 0.5 * System.Math.PI, 0.5 * System.Math.PI);
            path.LineTo(new CrossPoint(topLeft.X, topLeft.Y + CORNER_RADIUS));
            path.ArcTo(new CrossPoint(topLeft.X + CORNER_RADIUS, topLeft.Y + CORNER_RADIUS), CORNER_RADIUS, 1.0 * System.Math.PI, 0.5 * System.Math.PI);

            canvas.DrawPath(path, CrossPen.Clear, CrossBrush.CreateSolid(fillColor));
        }

        /// <summary>
        /// Fills from leftPosition to the bar's right edge with both right corners rounded; the
        /// left side stays square where it meets the previous segment.
        /// </summary>
        private void DrawRightSegment(ICrossCanvas canvas, double leftPosition, Color fillColor)
        {
            var topLeft = new CrossPoint(leftPosition, _barRect.Top);
            var bottomLeft = new CrossPoint(topLeft.X, topLeft.Y + HEIGHT);
            var topRight = new CrossPoint(_barRect.Right, _barRect.Top);
            var bottomRight = new CrossPoint(_barRect.Right, _barRect.Bottom);

            var path = new CrossPath(topLeft);

            path.LineTo(new CrossPoint(topRight.X - CORNER_RADIUS, topRight.Y));
            path.ArcTo(new CrossPoint(topRight.X - CORNER_RADIUS, topRight.Y + CORNER_RADIUS), CORNER_RADIUS, -0.5 * System.Math.PI, 0.5 * System.Math.PI);
            
            // bottom right
            path.LineTo(new CrossPoint(topRight.X, bottomRight.Y - CORNER_RADIUS));
            path.ArcTo(new CrossPoint(bottomRight.X - CORNER_RADIUS, bottomRight.Y - CORNER_RADIUS), CORNER_RADIUS, 0.0 * System.Math.PI, 0.5 * System.Math.PI);

            path.LineTo(bottomLeft);
            path.LineTo(topLeft);

            canvas.DrawPath(path, CrossPen.Clear, CrossBrush.CreateSolid(fillColor));
        }
    }
}
