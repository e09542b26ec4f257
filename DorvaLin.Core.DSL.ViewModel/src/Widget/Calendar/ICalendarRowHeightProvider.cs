/*
 * Converts between times and vertical positions in a calendar, with per-hour row heights that can
 * be fitted to the available pixels.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar
{
    public interface ICalendarRowHeightProvider
    {
        double GetTotalHeight();
        double GetRowHeightForHour(int hour);
        double CalculateItemHeight(DateTime startTime, DateTime endTime);
        double GetPositionOf(DateTime dateTime);
        double GetStartDayPosition();
        TimeSpan GetTimeOf(double position);
        void SetHeightForHours(double availablePixels);
        double GetDefaultTotalHeight();
    }
}
