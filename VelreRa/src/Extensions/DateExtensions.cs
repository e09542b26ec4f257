/*
 * Finds the Monday on or before a given date, treating Monday as the start of the week.
 */
using System;

namespace VelreRa.Extensions
{
    public static class DateExtensions
    {
        public static DateTime GetFirstDayOfWeek(this DateTime dateTime)
        {
            var firstDayOfWeek = dateTime;
            // Steps back one day at a time, at most six steps, keeping the time of day; for
            // example, a Sunday goes back six days.
            while (firstDayOfWeek.DayOfWeek != DayOfWeek.Monday)
                firstDayOfWeek = firstDayOfWeek.AddDays(-1);

            return firstDayOfWeek;
        }
    }
}
