using System;
using System.Collections.Generic;
using DorvaLin.Core.Storage;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Modules;

namespace DorvaLin.Core.Framework.Scripting.Library
{
    /// <summary>
    /// Exposed to scripts as the global "Dates", with a Unit map and a between function.
    /// </summary>
    [GlobalScriptObject("Dates")]
    public class DatesScriptObject : ScriptObjectBase
    {
        /// <summary>
        /// Day-based units must stay at or before CALENDAR_DAYS, because IsDayBasedUnit compares by
        /// ordinal.
        /// </summary>
        public enum Unit
        {
            YEARS,
            MONTHS,
            DAYS,
            CALENDAR_DAYS,
            HOURS,
            MINUTES,
        }
    
        [ScriptObjectProperty("Unit")]
        public IDictionary<string, int> Units { get; } = new Dictionary<string, int>();

        public DatesScriptObject()
        {
            foreach (var unit in Enum.GetValues(typeof(Unit)))
            {
                // Maps names to ordinals for scripts, e.g. "DAYS" becomes 2.
                Units[unit.ToString()] = (int) unit;
            }
        }

        [ScriptObjectMethod("between")]
        public long Between(DateTime start, DateTime end, int unitValue)
        {
            var unit = UnitFromValue(unitValue);

            // CALENDAR_DAYS drops the time of day, so 23:00 to 01:00 on the next day counts 1
            // rather than 0.
            if (unit == Unit.CALENDAR_DAYS)
            {
                return Between(start.Date, end.Date, unit);
            }

            return Between(start, end, unit);
        }

        private Unit UnitFromValue(int unitValue)
        {
            // Values outside the enum are not rejected; they fall through to a result of 0.
            return (Unit) unitValue;
        }

        private static long Between(DateTime start, DateTime end, Unit unit)
        {
            if (IsDayBasedUnit(unit))
            {
                // A day only counts once the end's clock time reaches the start's clock time. For
                // example, 10:00 on day 1 to 09:00 on day 3 gives 1 day.
                var endDay = end.Date;

                // Adjust dates if clock times are opposed ...
                if (endDay > start.Date && end.TimeOfDay < start.TimeOfDay)
                    endDay = endDay.AddDays(-1.0);
                else if (endDay < start.Date && end.TimeOfDay > start.TimeOfDay)
                    endDay = endDay.AddDays(1.0);

                // ... before subtracting them
                switch (unit)
                {
                    case Unit.YEARS:
                        // Years are whole months divided by 12, truncated toward zero.
                        return MonthsBetween(start.Date, endDay) / 12;
                    case Unit.MONTHS:
                        return MonthsBetween(start.Date, endDay);
                    case Unit.DAYS:
                    case Unit.CALENDAR_DAYS:
                        // The cast truncates; day differences between midnights are always whole
                        // numbers anyway.
                        return (long) endDay.Subtract(start.Date).TotalDays;
                    default:
                        return 0L;
                }
            }

            var timeSpan = end - start;

            switch (unit)
            {
                case Unit.HOURS:
                    // Casting truncates toward zero, so 90 minutes gives 1 hour and -90 minutes
                    // gives -1 hour.
                    return (long) timeSpan.TotalHours;
                case Unit.MINUTES:
                    return (long) timeSpan.TotalMinutes;
                default:
                    return 0L;
            }
        }

        /// <summary>
        /// YEARS, MONTHS, DAYS and CALENDAR_DAYS are day-based; HOURS and MINUTES are not.
        /// </summary>
        private static bool IsDayBasedUnit(Unit unit) => unit <= Unit.CALENDAR_DAYS;

        private static long MonthsBetween(DateTime datetime1, DateTime datetime2)
        {
            // Extend month count by duration, e.g. 3 months - 1 day => 2.96 months
            var prolepticMonths1 = CalculateProlepticMonth(datetime1) * 32 + datetime1.Day;
            var prolepticMonths2 = CalculateProlepticMonth(datetime2) * 32 + datetime2.Day;

            // Each month spans 32 slots, so a month only completes once the day of month is
            // reached. For example, Jan 31 to Feb 28 gives (32 + 28 - 31) / 32 = 0.
            return (prolepticMonths2 - prolepticMonths1) / 32;
        }

        /// <summary>
        /// Counts months since year 0, e.g. March 2020 gives 2020 * 12 + 2.
        /// </summary>
        private static long CalculateProlepticMonth(DateTime dateTime) =>
            dateTime.Year * 12L + (dateTime.Month - 1);
    }
}
