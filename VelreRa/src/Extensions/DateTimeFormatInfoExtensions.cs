/*
 * Builds altered copies of a DateTimeFormatInfo. One method swaps in another language's day, month
 * and AM/PM names while keeping the original patterns. Two others rewrite the time patterns
 * between 24-hour and 12-hour clocks, using the private string helpers. Each public method returns
 * a clone or its input and never modifies the argument.
 */
using System.Globalization;

namespace VelreRa.Extensions
{
    public static class DateTimeFormatInfoExtensions
    {
        public static DateTimeFormatInfo ToLanguage(this DateTimeFormatInfo dateTimeFormatInfo, string languageCode)
        {
            try
            {
                // An unknown or invalid language code makes the CultureInfo constructor throw, and
                // the catch then returns the original instance itself rather than a copy.
                var target = new CultureInfo(languageCode).DateTimeFormat;
                // Cloning gives a writable copy even when the source belongs to a read-only
                // culture, so the setters below cannot throw.
                var formattedInfo = (DateTimeFormatInfo)dateTimeFormatInfo.Clone();

                formattedInfo.AbbreviatedDayNames = target.AbbreviatedDayNames;
                formattedInfo.AbbreviatedMonthGenitiveNames = target.AbbreviatedMonthGenitiveNames;
                formattedInfo.AbbreviatedMonthNames = target.AbbreviatedMonthNames;
                formattedInfo.AMDesignator = target.AMDesignator;
                formattedInfo.DayNames = target.DayNames;
                formattedInfo.MonthGenitiveNames = target.MonthGenitiveNames;
                formattedInfo.MonthNames = target.MonthNames;
                formattedInfo.PMDesignator = target.PMDesignator;
                formattedInfo.ShortestDayNames = target.ShortestDayNames;

                return formattedInfo;
            }
            catch
            {
                return dateTimeFormatInfo;
            }
        }

        public static bool Uses24HourFormat(this DateTimeFormatInfo dateTimeFormatInfo)
        {
            // Any capital H in the long time pattern counts as 24-hour: "HH:mm:ss" gives true and
            // "h:mm:ss tt" gives false.
            return dateTimeFormatInfo.LongTimePattern.Contains("H");
        }

        public static DateTimeFormatInfo To24HourFormat(this DateTimeFormatInfo dateTimeFormatInfo)
        {
            var formattedInfo = (DateTimeFormatInfo)dateTimeFormatInfo.Clone();

            formattedInfo.LongTimePattern = To24HourFormatString(dateTimeFormatInfo.LongTimePattern);
            formattedInfo.ShortTimePattern = To24HourFormatString(dateTimeFormatInfo.ShortTimePattern);
            // The full pattern is patched by plain text substitution of the old long time pattern,
            // so it stays unchanged unless it contains that exact text.
            formattedInfo.FullDateTimePattern = dateTimeFormatInfo.FullDateTimePattern.Replace(dateTimeFormatInfo.LongTimePattern, formattedInfo.LongTimePattern);

            return formattedInfo;
        }


        public static DateTimeFormatInfo To12HourFormat(this DateTimeFormatInfo dateTimeFormatInfo)
        {
            var formattedInfo = (DateTimeFormatInfo)dateTimeFormatInfo.Clone();

            formattedInfo.LongTimePattern = To12HourFormatString(dateTimeFormatInfo.LongTimePattern);
            formattedInfo.ShortTimePattern = To12HourFormatString(dateTimeFormatInfo.ShortTimePattern);
            formattedInfo.FullDateTimePattern= dateTimeFormatInfo.FullDateTimePattern.Replace(dateTimeFormatInfo.LongTimePattern, formattedInfo.LongTimePattern);

            return formattedInfo;
        }

        private static string To24HourFormatString(string format)
        {
            // For example, "h:mm:ss tt" becomes "H:mm:ss " and then "H:mm:ss" after Trim.
            return format.Replace('h', 'H').Replace("tt", "").Trim();
        }

        private static string To12HourFormatString(string format)
        {
            var fmt = format.Replace('H', 'h');
            // The AM/PM designator is appended only when it is absent, so "HH:mm" becomes "hh:mm
            // tt".
            if (!fmt.Contains("tt"))
                fmt += " tt";
            return fmt;
        }
    }
}
