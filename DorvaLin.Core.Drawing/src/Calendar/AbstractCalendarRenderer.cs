/*
 * Serves as the shared base for calendar renderers. It holds the layout inputs: canvas width,
 * first displayed date, number of day columns and the records to draw. It also holds the grid
 * colors and offers drawing helpers that subclasses call from Render: vertical day borders, a
 * translucent overlay on today's column, and full-width horizontal lines. Column geometry is
 * derived on every read from CalendarWidth, NumberOfDisplayedDays and a time column width
 * converted from points by the size calculator. Dispose drops that calculator, so TimeColumnWidth
 * and ColumnWidth cannot be read after disposal.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Drawing.Common;
using DorvaLin.Core.Drawing.Interface;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container;
using NGraphics;
using Color = NGraphics.Color;
using Colors = DorvaLin.Core.Base.Resource.Colors;

namespace DorvaLin.Core.Drawing.Calendar
{
    public abstract class AbstractCalendarRenderer : ICalendarContentRenderer, IRenderedModelResolver
    {
        /// <summary>
        /// Opacity applied to the highlight color in the constructor, so the overlay lets the grid
        /// and records show through.
        /// </summary>
        protected const double HighlightedBackgroundAlpha = 0.2;
        protected const double LineWidth = 1.0;

        protected IDeviceDependentSizeCalculator DeviceDependentSizeCalculator;

        protected Color GridColor;
        protected Color LabelTextColor;
        protected Color HighlightedBackgroundColor;

        public double CalendarWidth { get; set; }

        public DateTime SelectedDate { get; set; }
        public int NumberOfDisplayedDays { get; set; } = 1;
        public IList<DrawableRecordBase> ItemsSource { get; set; } = new List<DrawableRecordBase>();

        protected double TimeColumnWidth
        {
            // Converted from points on each read rather than cached, so it follows whatever the
            // calculator currently reports.
            get { return DeviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.CalendarTimeColumnWidth); }
        }

        public double ColumnWidth
        {
            // Width of one day column after the time column is taken off, e.g. CalendarWidth 760,
            // time column 60 and 7 days give 100.
            get { return (CalendarWidth - TimeColumnWidth) / NumberOfDisplayedDays; }
        }

        protected AbstractCalendarRenderer(IDeviceDependentSizeCalculator deviceDependentSizeCalculator)
        {
            DeviceDependentSizeCalculator = deviceDependentSizeCalculator;
            GridColor = Colors.CalendarGridColor.ToNGraphicsColor();
            LabelTextColor = Colors.CalendarHourLabelTextColor.ToNGraphicsColor();
            HighlightedBackgroundColor = Colors.CalendarHighlightedBackgroundColor.ToNGraphicsColor().WithAlpha(HighlightedBackgroundAlpha);
        }

        public abstract void Render(INGraphicsCanvas canvas);

        public abstract DrawableRecordBase GetRecordFromPosition(double xPosition, double yPosition);

        public abstract DateTime? GetTimeFromClickedPosition(double xPosition, double yPosition);

        protected void DisplayDayBorders(INGraphicsCanvas canvas, double height, double yOffset = 0)
        {
            // Skips drawing when there are no columns.
            if (NumberOfDisplayedDays <= 0)
            {
                return;
            }

            // The bound is inclusive, so N days produce N+1 lines: the left edge of every column
            // plus the right edge of the last.
            for (var i = 0; i <= NumberOfDisplayedDays; i++)
            {
                // Rounds the column edge to a whole pixel and moves it back by half the line
                // width, e.g. ColumnWidth 100, time column 60, i = 2 gives 260 - 0.5 = 259.5.
                var x = Convert.ToInt32(ColumnWidth * i + TimeColumnWidth) - LineWidth * 0.5F;

                var strokeStart = new Point(x, yOffset);
                var strokeEnd = new Point(x, height + yOffset);
                canvas.DrawLine(strokeStart, strokeEnd, GridColor, LineWidth);
            }
        }

        protected void DrawHighlightedBackgroundOverlay(INGraphicsCanvas canvas, double height, double yOffset = 0)
        {
            // Only draws when more than two days are shown and today falls in the half-open range
            // from SelectedDate to SelectedDate plus NumberOfDisplayedDays.
            if (NumberOfDisplayedDays <= 2 || DateTime.Today < SelectedDate || DateTime.Today >= SelectedDate.AddDays(NumberOfDisplayedDays))
            {
                return;
            }

            // Today's column index, e.g. SelectedDate two days before today gives 2, so the
            // rectangle starts at TimeColumnWidth + 2 * ColumnWidth; its height is height minus
            // yOffset.
            var dayDiff = DateTime.Today.Subtract(SelectedDate).Days;
            var start = new Point(TimeColumnWidth + dayDiff * ColumnWidth, yOffset);
            var dimensions = new Size(ColumnWidth, height - yOffset);
            canvas.DrawRectangle(start, dimensions, null, new SolidBrush(HighlightedBackgroundColor));
        }

        protected void PaintHorizontalLine(INGraphicsCanvas canvas, double verticalPosition)
        {
            // Offsets the stroke down by half the line width so the line sits just below
            // verticalPosition and spans the whole calendar width, including the time column.
            var strokeStart = new Point(0, verticalPosition + LineWidth * 0.5F);
            var strokeEnd = new Point(CalendarWidth, verticalPosition + LineWidth * 0.5F);
            canvas.DrawLine(strokeStart, strokeEnd, GridColor, LineWidth);
        }

        public virtual void Dispose()
        {
            DeviceDependentSizeCalculator = null;
        }
    }
}
