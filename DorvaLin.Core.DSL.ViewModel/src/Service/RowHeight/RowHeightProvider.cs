/*
 * Maps calendar hours to pixel heights and converts between times and vertical positions. Working
 * hours come from session settings and are read on every use. Their rows default to a point
 * dimension converted to pixels, and non-working rows are half that height. SetHeightForHours
 * enlarges both heights to fill an available area; until it is called, the getters fall back to
 * the defaults. The day is laid out top to bottom as early non-working rows, working rows and late
 * non-working rows.
 */
using System;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Service.RowHeight.Interface;

namespace DorvaLin.Core.DSL.ViewModel.Service.RowHeight
{
    public class RowHeightProvider : IRowHeightProvider
    {
        private readonly ISession _session;
        private readonly double _workingHoursDefaultHeight;
        private readonly double _nonWorkingHoursDefaultHeight;
        /// <summary>
        /// Both working-hour bounds are read live, so a changed setting affects classification at
        /// once, but heights stored by SetHeightForHours stay as computed for the old bounds.
        /// </summary>
        private int StartWorkingHour => _session.Settings.Activities.CalendarStartWorkingHour;
        private int EndWorkingHour => _session.Settings.Activities.CalendarEndWorkingHour;

        private bool IsNotWorkingHour(int hour)
        {
            // Working hours form the half-open range [start, end). With start 8 and end 17, hour 8
            // is working and hour 17 is not.
            return hour < StartWorkingHour || hour >= EndWorkingHour;
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this value is already set when
        /// the constructor converts it to pixels.
        /// </summary>
        private readonly double _defaultRowHeight = Dimensions.CalendarWorkingHoursRowHeight;

        /// <summary>
        /// -1 means "not yet set". The height properties only use these fields when they are
        /// greater than zero.
        /// </summary>
        private double _workingHoursScreenDependentHeight = -1;
        private double _nonWorkingHoursScreenDependentHeight = -1;

        public RowHeightProvider(IDeviceDependentSizeCalculator sizeCalculator, ISession session)
        {
            _session = session;
            _workingHoursDefaultHeight = sizeCalculator.ConvertPointsToDrawingPixels(_defaultRowHeight);
            // Non-working rows default to half the working-row height, which keeps the 2:1 ratio
            // the distribution below preserves.
            _nonWorkingHoursDefaultHeight = _workingHoursDefaultHeight * 0.5;
        }

        private double NonWorkingHoursHeight => _nonWorkingHoursScreenDependentHeight > 0 ? _nonWorkingHoursScreenDependentHeight : _nonWorkingHoursDefaultHeight;

        private double WorkingHoursHeight => _workingHoursScreenDependentHeight > 0 ? _workingHoursScreenDependentHeight : _workingHoursDefaultHeight;

        /// <summary>
        /// Distributes the extra available pixels on working and non working hour rows
        /// Working hour rows gets the double height of the non working hour rows
        /// </summary>
        /// <param name="availablePixels"></param>
        public void SetHeightForHours(double availablePixels)
        {
            var nonWorkingHoursCount = 24;
            var workingHoursCount = EndWorkingHour - StartWorkingHour;
            // With working hours 8 to 17, this gives 9 working and 15 non-working rows.
            nonWorkingHoursCount -= workingHoursCount;

            var workingHour = _workingHoursDefaultHeight;
            var nonWorkingHour = _nonWorkingHoursDefaultHeight;
            // the default height of 24 rows
            var totalDefaultHeight = nonWorkingHoursCount * nonWorkingHour + workingHoursCount * workingHour;
            // Heights only ever grow. If the defaults already fill or exceed the area, they are
            // kept, but they are still stored below.
            if (totalDefaultHeight < availablePixels)
            {
                // heightPerRow * (amountOfNonWorkingHours *nonWorkingHoursAreTwiceTheWorkingHours + remainingWorkingHours)
                var heightPerRow = (availablePixels - totalDefaultHeight) / (nonWorkingHoursCount + 2 * workingHoursCount);
                workingHour += heightPerRow * 2;
                nonWorkingHour += heightPerRow;
            }
            // Storing positive values here switches all later position and height calculations
            // from the defaults to these heights.
            _workingHoursScreenDependentHeight = workingHour;
            _nonWorkingHoursScreenDependentHeight = nonWorkingHour;
        }

        /// <summary>
        /// Always uses the default heights, whatever SetHeightForHours has stored.
        /// </summary>
        public double GetDefaultTotalHeight()
        {
            double height = 0;
            for (var hour = 0; hour < 24; hour++)
            {
                height += GetDefaultRowHeightForHour(hour);
            }
            return height;
        }

        public double GetDefaultRowHeightForHour(int hour)
        {
            if (IsNotWorkingHour(hour))
                return _nonWorkingHoursDefaultHeight;

            return _workingHoursDefaultHeight;
        }

        /// <summary>
        /// Uses the current heights, which are the stretched ones once SetHeightForHours has run.
        /// </summary>
        public double GetRowHeightForHour(int hour)
        {
            if (IsNotWorkingHour(hour))
                return NonWorkingHoursHeight;

            return WorkingHoursHeight;
        }

        public double GetTotalHeight()
        {
            double height = 0;
            for (var hour = 0; hour < 24; hour++)
            {
                height += GetRowHeightForHour(hour);
            }
            return height;
        }

        /// <summary>
        /// Given an appointments time interval, calculates it's height in pixels
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public double CalculateItemHeight(DateTime startTime, DateTime endTime)
        {
            int startHour = startTime.Hour;
            var date = startTime.Date;
            date = date.AddDays(1);
            // This yields 24 for any end on the day after the start, not only midnight. For
            // example, 22:00 to 01:00 the next day gives endHour 24.
            int endHour = date.Equals(endTime.Date) ? 24 : endTime.Hour; //appointment ends at 0:00 => us 24 because otherwise endHour is less than the start
            // The order matters. With working hours 8 to 17, 18:00–19:00 and 06:00–07:30 are pure
            // non-working, but 07:00–08:30 (endHour 8) matches neither test and falls through to
            // the mixed calculation.
            if (IsAppointmentInNonWorkingHours(startHour, endHour))
            {
                return CalculateHeightForAppointmentsInNonWorkingHours(startTime, endTime);
            }
            // An appointment ending exactly at the end hour, such as 16:00–17:00, fails the strict
            // < test and goes to the mixed calculation, which gives the same height because its
            // after-hours part is zero.
            if (IsAppointmentInWorkingHours(startHour, endHour))
            {
                return CalculateHeightForAppointmentsInWorkingHours(startTime, endTime);
            }
            return CalculateHeightForAppointmentsBetweenWorkingHoursAndNonWorkingHours(startTime, endTime);
        }

        /// <summary>
        /// Calculates the position of a given time
        /// </summary>
        public double GetPositionOf(DateTime dateTime)
        {

            // Positions are measured from midnight of the given date. With heights 40/20 and hours
            // 8 to 17, 10:30 maps to 20·8 + 40·2.5 = 260 and 19:00 maps to 160 + 360 + 40 = 560.
            var today = dateTime.Date;
            DateTime startTime = today.AddHours(StartWorkingHour);
            DateTime endtime = today.AddHours(EndWorkingHour);

            if (dateTime.Hour < StartWorkingHour)
            {
                return NonWorkingHoursHeight * (dateTime - today).TotalHours;
            }
            if (dateTime.Hour < EndWorkingHour)
            {
                return NonWorkingHoursHeight * StartWorkingHour + WorkingHoursHeight * (dateTime - startTime).TotalHours;
            }
            return NonWorkingHoursHeight * StartWorkingHour + WorkingHoursHeight * (EndWorkingHour - StartWorkingHour) + NonWorkingHoursHeight * (dateTime - endtime).TotalHours;
        }

        /// <summary>
        /// Calculates the position of the start day
        /// </summary>
        public double GetStartDayPosition()
        {
            // This equals NonWorkingHoursHeight times the start hour, for example 20·8 = 160,
            // because today's date only anchors the calculation.
            var startTime = DateTime.Today.AddHours(StartWorkingHour);
            return GetPositionOf(startTime);
        }

        /// <summary>
        /// Inverse of GetPositionOf. Nothing is clamped, so positions past the last row give spans
        /// longer than 24 hours.
        /// </summary>
        public TimeSpan GetTimeOf(double position)
        {
            var hourInDay = GetHourInDay(position);
            return TimeSpan.FromHours(hourInDay);
        }

        /// <summary>
        /// Calculates the matching hour for a given position
        /// </summary>
        private double GetHourInDay(double position)
        {
            // With heights 40/20 and hours 8 to 17, position 260 falls in the working band, giving
            // (260 − 160)/40 + 8 = 10.5, which is 10:30.
            var heightBeforeWorkingHours = NonWorkingHoursHeight * StartWorkingHour;
            if (position < heightBeforeWorkingHours)
            {
                return position / NonWorkingHoursHeight;
            }
            var heightOfAllRowsBeforeNonWorkingHours = heightBeforeWorkingHours + WorkingHoursHeight * (EndWorkingHour - StartWorkingHour);
            if (position < heightOfAllRowsBeforeNonWorkingHours)
            {
                return (position - heightBeforeWorkingHours) / WorkingHoursHeight + StartWorkingHour;
            }
            return (position - heightOfAllRowsBeforeNonWorkingHours) / NonWorkingHoursHeight + EndWorkingHour;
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
            // The working window is taken on the start date, so for appointments running into the
            // next day, all time after that day's end hour is priced at the non-working rate.
            var todays = startTime.Date;
            var startOfWorkingHours = todays.AddHours(StartWorkingHour);
            var endOfWorkingHours = todays.AddHours(EndWorkingHour);

            var durationBeforeWorkingHours = startTime < startOfWorkingHours ? startOfWorkingHours - startTime : TimeSpan.Zero;
            var durationAfterWorkingHours = endTime > endOfWorkingHours ? endTime - endOfWorkingHours : TimeSpan.Zero;

            var start = startTime > startOfWorkingHours ? startTime : startOfWorkingHours;
            var end = endTime < endOfWorkingHours ? endTime : endOfWorkingHours;
            // Clipping start and end to the window leaves only the working part. For example,
            // 07:00–09:30 with heights 40/20 gives 1 h · 20 + 1.5 h · 40 = 80, and 16:00 to 01:00
            // the next day gives 8 h · 20 + 1 h · 40 = 200.
            var durationInWorkingHours = end - start;

            return (durationBeforeWorkingHours + durationAfterWorkingHours).TotalHours * NonWorkingHoursHeight + durationInWorkingHours.TotalHours * WorkingHoursHeight;
        }
    }
}
