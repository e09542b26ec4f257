/*
 * Date and time helpers covering truncation to what a display format shows, ISO week numbers,
 * rounding to a fixed interval, Unix time conversion and year ranges. The rounding helpers work on
 * raw ticks and keep the input's Kind.
 */
using System;
using System.Globalization;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Base.Utils
{
    public static class DateTimeUtils
    {
        public static bool IsAtMidnight(this DateTime dateTime)
        {
            return dateTime.TimeOfDay == TimeSpan.Zero;
        }

        public static DateTime TruncateToFormat(DateTime dateTime, DateTimeFormatOption formatOption)
        {
            var includeSeconds = !formatOption.HasFlag(DateTimeFormatOption.NoSeconds);

            if (formatOption.HasFlag(DateTimeFormatOption.TimeOnly))
            {
                return new DateTime(1899, 12, 30, dateTime.Hour, dateTime.Minute, includeSeconds ? dateTime.Second : 0, 0, dateTime.Kind);
            }

            if (formatOption.HasFlag(DateTimeFormatOption.DateWithoutYear))
            {
                // Year-independent dates use year 1899 so that only month and day vary; 29
                // February becomes 28 February because 1899 is not a leap year.
                return new DateTime(1899, dateTime.Month, Math.Min(dateTime.Day, DateTime.DaysInMonth(1899, dateTime.Month)), 0, 0, 0, 0, dateTime.Kind);
            }

            if (formatOption.HasFlag(DateTimeFormatOption.DateOnly))
            {
                return dateTime.Date;
            }

            return dateTime
                .AddSeconds(includeSeconds ? 0 : -dateTime.Second)
                .AddMilliseconds(-dateTime.Millisecond);
        }

        // see https://en.wikipedia.org/wiki/ISO_week_date
        public static int GetIso8601WeekOfYear(DateTime dateTime)
        {
            var dayOfWeek = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(dateTime);
            // Moving Monday to Wednesday forward three days lets the .NET first-four-day-week rule
            // agree with ISO. A late-December Monday that .NET puts in week 53 lands on a January
            // Thursday, in week 1 as ISO requires.
            if (dayOfWeek >= DayOfWeek.Monday && dayOfWeek <= DayOfWeek.Wednesday)
            {
                dateTime = dateTime.AddDays(3);
            }

            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(dateTime, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        public static DateTime Round(this DateTime dateTime, TimeSpan timeSpan)
        {
            // A zero span would divide by zero below, so the value is returned unchanged; Floor
            // and Ceil do the same.
            if (timeSpan.Ticks == 0L)
            {
                return dateTime;
            }

            // Adds about half a span before dividing down: with a one-minute span, 10:00:40
            // becomes 10:01:00 and 10:00:20 becomes 10:00:00.
            return new DateTime((dateTime.Ticks + (timeSpan.Ticks / 2) + 1) / timeSpan.Ticks * timeSpan.Ticks, dateTime.Kind);
        }

        public static DateTime Floor(this DateTime dateTime, TimeSpan timeSpan)
        {
            if (timeSpan.Ticks == 0L)
            {
                return dateTime;
            }

            // Integer division drops the remainder: 10:07 with a 15-minute span gives 10:00.
            return new DateTime(dateTime.Ticks / timeSpan.Ticks * timeSpan.Ticks, dateTime.Kind);
        }

        public static DateTime Ceil(this DateTime dateTime, TimeSpan timeSpan)
        {
            if (timeSpan.Ticks == 0L)
            {
                return dateTime;
            }

            // Adding one tick short of a span rounds any remainder up: 10:07 gives 10:15, while
            // 10:15 stays.
            return new DateTime((dateTime.Ticks + timeSpan.Ticks - 1) / timeSpan.Ticks * timeSpan.Ticks, dateTime.Kind);
        }

        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The cast truncates toward zero; Local and Unspecified inputs are converted to UTC first,
        /// and times before 1970 give negative numbers.
        /// </summary>
        public static long DateTimeToUnixTimeSeconds(DateTime dateTime)
            => (long) DateTimeToUnixTimeSpan(dateTime).TotalSeconds;

        public static long DateTimeToUnixTimeMilliseconds(DateTime dateTime)
            => (long) DateTimeToUnixTimeSpan(dateTime).TotalMilliseconds;

        private static TimeSpan DateTimeToUnixTimeSpan(DateTime dateTime) => dateTime.ToUniversalTime().Subtract(UnixEpoch);

        /// <summary>
        /// Only Local converts to local time; Utc and Unspecified both return the UTC result with
        /// Kind Utc.
        /// </summary>
        public static DateTime UnixTimeSecondsToDateTime(long unixTimeSeconds, DateTimeKind kind = DateTimeKind.Local)
            => UnixTimeSpanToDateTime(TimeSpan.FromSeconds(unixTimeSeconds), kind);

        public static DateTime UnixTimeMillisecondsToDateTime(long unixTimeMilliseconds, DateTimeKind kind = DateTimeKind.Local)
            => UnixTimeSpanToDateTime(TimeSpan.FromMilliseconds(unixTimeMilliseconds), kind);

        private static DateTime UnixTimeSpanToDateTime(TimeSpan unixTimeSpan, DateTimeKind kind)
        {
            var dateTime = UnixEpoch + unixTimeSpan;
            return kind == DateTimeKind.Local ? dateTime.ToLocalTime() : dateTime;
        }

        public static (DateTime from, DateTime to) GetYearsInterval(DateTime origin, int yearsIntoPast, int yearsIntoFuture)
        {
            // Runs from local midnight on 1 January, yearsIntoPast years back, to 1 January after
            // the last future year: origin year Y with 1 and 0 gives Y−1 to Y+1, covering Y−1 and
            // Y whole.
            var yearStart = new DateTime(origin.Year, 1, 1, 0, 0, 0, DateTimeKind.Local);
            var from = yearStart.AddYears(-yearsIntoPast);
            var to = yearStart.AddYears(yearsIntoFuture + 1);

            return (from, to);
        }
    }
}
