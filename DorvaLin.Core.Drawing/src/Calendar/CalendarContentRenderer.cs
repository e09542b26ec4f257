/*
 * Draws the calendar's time grid and its records, and maps pointer positions back to a record or
 * to a time slot. Render paints in layers: today's overlay, day borders, 24 hour rows with labels,
 * then each visible record through the injected record renderer. Row heights come per hour from
 * the row height provider, which also turns a y position into a time of day. Each day column keeps
 * a gap of _toNextDayPadding at its right edge. That gap is removed from the width given to the
 * record renderer, and clicks inside it find no record. Hit testing relies on the TopPosition,
 * Height and WidthPercentage values that each record carries.
 */
using System;
using System.Linq;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.Drawing.Interface;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.DSL.ViewModel.Service.RowHeight.Interface;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container;
using NGraphics;

namespace DorvaLin.Core.Drawing.Calendar
{
    public sealed class CalendarContentRenderer : AbstractCalendarRenderer
    {
        private ICalendarRecordRenderer _calendarRecordRenderer;

        private readonly CrossFont _font = CrossFont.Create(Dimensions.CalendarFontSize, CrossFontStyle.Regular);
        private readonly IRowHeightProvider _rowHeightProvider;
        private readonly double _textPadding;
        private readonly double _toNextDayPadding;

        public CalendarContentRenderer(ICalendarRecordRenderer calendarRecordRenderer,
                                       IDeviceDependentSizeCalculator deviceDependentSizeCalculator,
                                       IRowHeightProvider rowHeightProvider)
            : base(deviceDependentSizeCalculator)
        {
            _calendarRecordRenderer = calendarRecordRenderer;
            _rowHeightProvider = rowHeightProvider;
            // Both paddings are converted from points once here, unlike the base class's time
            // column width.
            _textPadding = DeviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.CalendarTextPadding);
            _toNextDayPadding = deviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.CalendarToNextDayPadding);
        }

        public override void Render(INGraphicsCanvas canvas)
        {
            // The total of all hour rows, so the overlay and day borders span exactly the drawn
            // hours.
            var contentHeight = _rowHeightProvider.GetTotalHeight();

            // Order matters: the overlay goes first so borders, hour lines, labels and records are
            // painted over it.
            DrawHighlightedBackgroundOverlay(canvas, height: contentHeight);
            DisplayDayBorders(canvas, height: contentHeight);
            DisplayHourBorders(canvas);
            RenderItems(canvas);
        }

        public override DrawableRecordBase GetRecordFromPosition(double xPosition, double yPosition)
        {
            // Positions on or left of the time column's right edge never hit a record.
            var xPositionInAppointmentGrid = xPosition - TimeColumnWidth;
            if (ItemsSource == null || xPositionInAppointmentGrid <= 0F)
            {
                return null;
            }

            // Truncates to a day index, e.g. ColumnWidth 100 and 250 px into the grid gives column
            // 2.
            var column = (int)(xPositionInAppointmentGrid / ColumnWidth);
            if (IsPositionInMargin(xPositionInAppointmentGrid, column))
            {
                return null;
            }

            DateTime columnDate;

            try
            {
                columnDate = SelectedDate.AddDays(column).Date;
            }
            catch (ArgumentOutOfRangeException)
            {
                // It is possible on desktop that scroll goes infinitely in either direction,
                // but calendar does not really have infite amount of dates supported.
                // It is not a problem on mobile devices where screen is smaller and
                // calendar reaches dates that are not fully supported by .NET Core.
                return null;
            }

            // Candidates are matched by start date only, so a record is found only through the
            // column of the day it starts on.
            var recordsOnXPosition = ItemsSource.Where(item => item.StartDate.Date == columnDate).ToList();
            if (!recordsOnXPosition.Any())
            {
                return null;
            }

            // Returns the first record in ItemsSource order whose box, from TopPosition down by
            // Height and right by a WidthPercentage share of the column, contains the point, edges
            // included.
            return recordsOnXPosition.FirstOrDefault(record => record.TopPosition.Y <= yPosition
                                                                      && GetRecordBottomY(record) >= yPosition
                                                                      && record.TopPosition.X <= xPosition
                                                                      && GetRecordRightSideX(record) >= xPosition);
        }

        public override DateTime? GetTimeFromClickedPosition(double xPosition, double yPosition)
        {
            var xPositionInAppointmentGrid = xPosition - TimeColumnWidth;
            // Unlike record lookup, a position exactly on the time column edge is accepted here.
            if (xPositionInAppointmentGrid < 0)
                return null;

            var column = (int)(xPositionInAppointmentGrid / ColumnWidth);
            // Clamps positions past the last column to the last displayed day; there is no padding
            // check here.
            if (column >= NumberOfDisplayedDays)
                column = NumberOfDisplayedDays - 1;

            var time = _rowHeightProvider.GetTimeOf(yPosition);

            DateTime? result;

            try
            {
                // round down to the previous 30 minutes
                result = (SelectedDate.AddDays(column) + time).Floor(TimeSpan.FromMinutes(30));
            }
            catch (ArgumentOutOfRangeException)
            {
                // It is possible on desktop that scroll goes infinitely in either direction,
                // but calendar does not really have infite amount of dates supported.
                // It is not a problem on mobile devices where screen is smaller and
                // calendar reaches dates that are not fully supported by .NET Core.
                result = null;
            }

            return result;
        }

        private bool IsPositionInMargin(double xPositionInAppointmentGrid, int column)
        {
            // True only strictly inside the last _toNextDayPadding pixels of the column, e.g.
            // ColumnWidth 100 and padding 8 puts 93 to 100 (exclusive) of column 0 in the margin.
            return xPositionInAppointmentGrid > (column + 1) * ColumnWidth - _toNextDayPadding
                && xPositionInAppointmentGrid < (column + 1) * ColumnWidth;
        }

        private void DisplayHourBorders(INGraphicsCanvas canvas)
        {
            var verticalPosition = 0.0;
            // Heights accumulate, so each hour's label sits in its own row and the separator line
            // is drawn at that row's bottom.
            for (var hour = 0; hour < 24; hour++)
            {
                var heightForHour = _rowHeightProvider.GetRowHeightForHour(hour);
                PaintTime(canvas, heightForHour, verticalPosition, hour);
                verticalPosition += heightForHour;
                PaintHorizontalLine(canvas, verticalPosition);
            }
        }

        private void PaintTime(INGraphicsCanvas canvas, double heightForHour, double verticalPosition, int hour)
        {
            // Produces labels such as 07:00.
            var hourText = $"{hour:D2}:00";
            // The label box starts after the left padding and is narrowed by the same amount, so
            // it stays within the time column.
            var textRect = new Rect(_textPadding, verticalPosition, TimeColumnWidth - _textPadding, heightForHour);
            canvas.DrawText(hourText, textRect, _font, LabelTextColor);
        }

        private void RenderItems(INGraphicsCanvas canvas)
        {
            if (ItemsSource != null && ItemsSource.Any())
            {
                // Iterates over a copy of the records.
                foreach (var record in ItemsSource.ToList())
                {
                    // Whole days from SelectedDate, rounded down, e.g. a record starting 1.5 days
                    // later lands in column 1.
                    var startDay = Math.Floor((record.StartDate - SelectedDate).TotalDays);
                    // Iteration depends on ItemsSource order: the first record past the range
                    // stops the loop, and records before SelectedDate are skipped.
                    if (startDay > NumberOfDisplayedDays)
                    {
                        break;
                    }

                    if (startDay < 0)
                    {
                        continue; // Record is before selected date, so it is not rendered
                    }

                    var recordXStart = TimeColumnWidth + startDay * ColumnWidth;
                    // Set before every record so the record renderer always draws within the
                    // column minus the gap to the next day.
                    _calendarRecordRenderer.DayWidth = ColumnWidth - _toNextDayPadding;
                    _calendarRecordRenderer.Render(canvas, record, recordXStart);
                }
            }
        }

        private double GetRecordRightSideX(DrawableRecordBase record)
        {
            // A WidthPercentage of 0.5 with ColumnWidth 100 puts the right side 50 px from the
            // record's left.
            return record.TopPosition.X + ColumnWidth * record.WidthPercentage;
        }

        private static double GetRecordBottomY(DrawableRecordBase record)
        {
            return record.TopPosition.Y + record.Height;
        }

        public override void Dispose()
        {
            ItemsSource = null;
            _calendarRecordRenderer = null;
            base.Dispose();
        }
    }
}
