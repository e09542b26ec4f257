/*
 * Converts between hours of the day and vertical pixel positions for a 24-row calendar. Hours
 * outside the working window, read from session settings on every call, get shorter rows than
 * hours inside it. Default heights come from a point dimension converted to pixels once in the
 * constructor, with non-working rows at half the working height. SetHeightForHours can later
 * stretch both kinds of row to fill a given height; until then the -1 sentinels make every lookup
 * fall back to the defaults. The position, time and item-height methods all use the same three
 * segments: early non-working, working and late non-working.
 */
using System;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Session;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar
{
    public class CalendarRowHeightProvider : ICalendarRowHeightProvider
    {
        private readonly ISession _session;

        private readonly double _defaultRowHeight = Dimensions.CalendarWorkingHoursRowHeight;

        /// <summary>
        /// A value of -1 means not yet computed; the height properties treat anything not above
        /// zero as unset.
        /// </summary>
        private double _workingHoursScreenDependentHeight = -1;
        private double _nonWorkingHoursScreenDependentHeight = -1;
        private readonly double _workingHoursDefaultHeight;
        private readonly double _nonWorkingHoursDefaultHeight;

        private int StartWorkingHour
        {
            get { return _session.Settings.Activities.CalendarStartWorkingHour; }
        }

        private int EndWorkingHour
        {
            get { return _session.Settings.Activities.CalendarEndWorkingHour; }
        }

        private bool IsNotWorkingHour(int hour)
        {
            // The end working hour itself is already non-working: with start 8 and end 18, hours 0
            // to 7 and 18 to 23 are non-working.
            return hour >= EndWorkingHour || hour < StartWorkingHour;
        }

        public CalendarRowHeightProvider(IDeviceDependentSizeCalculator sizeCalculator, ISession session)
        {
            _session = session;
            _workingHoursDefaultHeight = sizeCalculator.ConvertPointsToDrawingPixels(_defaultRowHeight);
            _nonWorkingHoursDefaultHeight = _workingHoursDefaultHeight * 0.5d;
        }

        private double NonWorkingHoursHeight =>
            _nonWorkingHoursScreenDependentHeight > 0 ? _nonWorkingHoursScreenDependentHeight : _nonWorkingHoursDefaultHeight;

        private double WorkingHoursHeight =>
            _workingHoursScreenDependentHeight > 0 ? _workingHoursScreenDependentHeight : _workingHoursDefaultHeight;

        public void SetHeightForHours(double availablePixels)
        {
            var nonWorkingHours = 24;
            var workingHours = EndWorkingHour - StartWorkingHour;
            nonWorkingHours -= workingHours;

            double workingRowHeight = _workingHoursDefaultHeight;
            double nonWorkingRowHeight = _nonWorkingHoursDefaultHeight;
            double totalHeight = nonWorkingHours * nonWorkingRowHeight + workingHours * workingRowHeight;
            // Rows are stretched only when the defaults leave spare room; otherwise the defaults
            // are stored unchanged, so rows never shrink below them.
            if (totalHeight < availablePixels)
            {
                // Spare pixels are split so working rows gain twice what non-working rows gain,
                // which keeps the 2:1 ratio and fills the space exactly. Example with defaults 40
                // and 20, hours 8 to 18 and 1020 pixels: total is 14·20 + 10·40 = 680, step is 340
                // / 34 = 10, giving rows of 60 and 30.
                var hourStep = (availablePixels - totalHeight) / (nonWorkingHours + 2 * workingHours);
                workingRowHeight = workingRowHeight + hourStep * 2;
                nonWorkingRowHeight = nonWorkingRowHeight + hourStep;
            }

            _workingHoursScreenDependentHeight = workingRowHeight;
            _nonWorkingHoursScreenDependentHeight = nonWorkingRowHeight;
        }

        /// <summary>
        /// Sums the unstretched heights and ignores any result of SetHeightForHours.
        /// </summary>
        public double GetDefaultTotalHeight()
        {
            double result = 0;
            for (int hour = 0; hour < 24; hour++)
            {
                result = result + GetDefaultRowHeightForHour(hour);
            }
            return result;
        }

        public double GetDefaultRowHeightForHour(int hour)
        {
            return IsNotWorkingHour(hour) ? _nonWorkingHoursDefaultHeight : _workingHoursDefaultHeight;
        }

        public double GetRowHeightForHour(int hour)
        {
            return IsNotWorkingHour(hour) ? NonWorkingHoursHeight : WorkingHoursHeight;
        }

        public double GetTotalHeight()
        {
            double result = 0;
            for (int hour = 0; hour < 24; hour++)
            {
                result = result + GetRowHeightForHour(hour);
            }
            return result;
        }

        public double CalculateItemHeight(DateTime startTime, DateTime endTime)
        {
            var startTimeHour = startTime.Hour;
            var plusOneDayOfStartDateTime = startTime.Date.AddDays(1).Date;
            // An end on the calendar day after the start counts as hour 24. This stops an item
            // ending at midnight from looking as if it ends at hour 0 and being classified as
            // early non-working.
            var endTimeHour = plusOneDayOfStartDateTime.Equals(endTime.Date) ? 24 : endTime.Hour;

            // Hours are compared as whole numbers. With working hours 8 to 18, items from 19:00 to
            // 21:00 or 06:00 to 07:30 land here, and 09:00 to 17:45 counts as working. Anything
            // crossing a boundary, such as 07:00 to 09:00 or 17:00 to 18:00, goes to the mixed
            // calculation.
            if (IsAppointmentInNonWorkingHours(startTimeHour, endTimeHour))
            {
                return CalculateHeightForAppointmentsInNonWorkingHours(startTime, endTime);
            }

            if (IsAppointmentInWorkingHours(startTimeHour, endTimeHour))
            {
                return CalculateHeightForAppointmentsInWorkingHours(startTime, endTime);
            }

            return CalculateHeightForAppointmentsBetweenWorkingHoursAndNonWorkingHours(startTime, endTime);
        }

        /// <summary>
        /// Gives a piecewise-linear offset from midnight: with hours 8 to 18 and rows of 30 and 60,
        /// 10:30 maps to 8·30 + 2.5·60 = 390 and 20:00 maps to 240 + 600 + 60 = 900.
        /// </summary>
        public double GetPositionOf(DateTime dateTime)
        {
            var beginOfDay = dateTime.Date;
            var startWorkingHour = beginOfDay.AddHours(StartWorkingHour);
            var endWorkingHour = beginOfDay.AddHours(EndWorkingHour);

            if (dateTime.Hour < StartWorkingHour)
            {
                return NonWorkingHoursHeight * (dateTime - beginOfDay).TotalHours;
            }

            if (dateTime.Hour < EndWorkingHour)
            {
                return NonWorkingHoursHeight * StartWorkingHour + 
                    WorkingHoursHeight * (dateTime - startWorkingHour).TotalHours;
            }

            return NonWorkingHoursHeight * StartWorkingHour + 
                WorkingHoursHeight * (EndWorkingHour - StartWorkingHour) +
                NonWorkingHoursHeight * (dateTime - endWorkingHour).TotalHours;
        }

        public double GetStartDayPosition()
        {
            // Today's date only anchors the time; the result is the non-working row height times
            // the start hour.
            var startWorkingTime = DateTime.Today.AddHours(StartWorkingHour);
            return GetPositionOf(startWorkingTime);
        }

        public TimeSpan GetTimeOf(double position)
        {
            return TimeSpan.FromHours(GetHourInDay(position));
        }

        /// <summary>
        /// Inverts GetPositionOf segment by segment, so position 390 maps back to (390 − 240) / 60
        /// + 8 = 10.5 hours.
        /// </summary>
        private double GetHourInDay(double position)
        {
            var startWorkingPosition = NonWorkingHoursHeight * StartWorkingHour;
            if (position < startWorkingPosition)
            {
                return position / NonWorkingHoursHeight;
            }

            var endWorkingPosition = startWorkingPosition + WorkingHoursHeight * (EndWorkingHour - StartWorkingHour);
            if (position < endWorkingPosition)
            {
                return (position - startWorkingPosition) / WorkingHoursHeight + StartWorkingHour;
            }

            return (position - endWorkingPosition) / NonWorkingHoursHeight + EndWorkingHour;
        }

        private bool IsAppointmentInNonWorkingHours(int startHour, int endHour)
        {
            return startHour >= EndWorkingHour || endHour < StartWorkingHour;
        }

        private double CalculateHeightForAppointmentsInNonWorkingHours(DateTime startTime, DateTime endTime)
        {
            return (endTime - startTime).TotalHours * NonWorkingHoursHeight;
        }

        private bool IsAppointmentInWorkingHours(int startHour, int endHour)
        {
            return startHour >= StartWorkingHour && endHour < EndWorkingHour;
        }

        private double CalculateHeightForAppointmentsInWorkingHours(DateTime startTime, DateTime endTime)
        {
            return (endTime - startTime).TotalHours * WorkingHoursHeight;
        }

        private double CalculateHeightForAppointmentsBetweenWorkingHoursAndNonWorkingHours(DateTime startTime, DateTime endTime)
        {
            // Boundaries are taken on the start's date, so all time after the end working hour on
            // that date counts as non-working, including time past midnight.
            var beginOfDay = startTime.Date;
            DateTime startWorkingHour = beginOfDay.AddHours(StartWorkingHour);
            DateTime endWorkingHour = beginOfDay.AddHours(EndWorkingHour);

            var nonWorkingHoursBeginTime = startTime < startWorkingHour ? startWorkingHour - startTime : TimeSpan.Zero;
            var nonWorkingHoursEndTime = endTime > endWorkingHour ? endTime - endWorkingHour : TimeSpan.Zero;

            // The working overlap is the working window clamped to the item. For 07:00 to 09:00
            // this gives one working hour at 60 plus one non-working hour at 30, which is 90
            // pixels.
            var workingHoursStartTime = startTime > startWorkingHour ? startTime : startWorkingHour;
            var workingHoursEndTime = endTime < endWorkingHour ? endTime : endWorkingHour;
            var workingHoursTimeSpan = workingHoursEndTime - workingHoursStartTime;

            var nonWorkingHoursTimeSpan = nonWorkingHoursBeginTime + nonWorkingHoursEndTime;

            return nonWorkingHoursTimeSpan.TotalHours * NonWorkingHoursHeight + workingHoursTimeSpan.TotalHours * WorkingHoursHeight;
        }
    }
}
