/*
 * Maps times to vertical pixel positions and back using a height per hour, and can spread an
 * available pixel height across the hours.
 */
#pragma warning disable CS1591

using System;

namespace DorvaLin.Core.DSL.ViewModel.Service.RowHeight.Interface
{
    public interface IRowHeightProvider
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
