using System;
using System.Linq;
using VelreRa.Util;
using JetBrains.Annotations;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.Core.Framework.Data.Formatting.Date
{
    /// <summary>
    /// Responsible for formatting a date properly for UI.
    /// </summary>
    [UsedImplicitly]
    internal class DateFormatter : IDateFormatter
    {
        /// <summary>
        /// The device into provider.
        /// </summary>
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        /// <summary>
        /// The date time information provider.
        /// </summary>
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        /// <summary>Initializes a new instance of the <see cref="DateFormatter" /> class.</summary>
        /// <param name="deviceInfoProvider">The device into provider.</param>
        /// <param name="dateTimeInfoProvider">The date time information provider.</param>
        public DateFormatter(IDeviceInfoProvider deviceInfoProvider, IDateTimeInfoProvider dateTimeInfoProvider)
        {
            _deviceInfoProvider = deviceInfoProvider;
            _dateTimeInfoProvider = dateTimeInfoProvider;
        }

        /// <summary>Formats the DateTime value with the specified options.</summary>
        /// <param name="dateTime">The date time.</param>
        /// <param name="formatOptions">The format options.</param>
        /// <param name="formatLength">Whether or not to format the date and time using their short or long representation.</param>
        /// <param name="allowRelativeFormatting">Determines whether date time value should display relative values. E.g. Yesterday instead of actual date.</param>
        /// <returns>The date time <see cref="string"/> representation.</returns>
        public string FormatDateTime(DateTime? dateTime, DateTimeFormatOption formatOptions, DateTimeFormatLength formatLength, bool allowRelativeFormatting = true)
        {
            if (dateTime == null)
                return string.Empty;

            var value = dateTime.Value;
            var showSeconds = (formatOptions & DateTimeFormatOption.NoSeconds) == 0;

            // The flags are checked in priority order: TimeOnly, then DateWithoutYear, then DateOnly,
            // and only when none is set is date plus time returned.
            if ((formatOptions & DateTimeFormatOption.TimeOnly) != 0)
                return FormatTime(value, showSeconds);

            if ((formatOptions & DateTimeFormatOption.DateWithoutYear) != 0)
                return FormatDateWithoutYear(value, formatLength, allowRelativeFormatting);

            if ((formatOptions & DateTimeFormatOption.DateOnly) != 0)
                return FormatDate(value, formatLength, allowRelativeFormatting);

            return FormatDateTime(value, formatLength, showSeconds, allowRelativeFormatting);
        }

        /// <summary>Formats the date and time to its string representation.</summary>
        /// <param name="dateTime">The date time to convert.</param>
        /// <param name="formatLength">Whether or not to format the date and time using their short or long representation.</param>
        /// <param name="showSeconds">Whether to show or hide the seconds.</param>
        /// <param name="allowRelativeFormatting">Determines whether date time value should display relative values. E.g. Yesterday instead of actual date.</param>
        /// <returns>The date and time representation.</returns>
        private string FormatDateTime(DateTime dateTime, DateTimeFormatLength formatLength, bool showSeconds, bool allowRelativeFormatting)
        {
            // The date part may be the relative word, for example "Today, 14:30".
            return FormatDate(dateTime, formatLength, allowRelativeFormatting) + ", " + FormatTime(dateTime, showSeconds);
        }

        /// <summary>Formats the specified date value using the given formatting options.</summary>
        /// <param name="dateTime">The date time.</param>
        /// <param name="formatLength">Whether or not to format the date and time using their short or long representation.</param>
        /// <param name="allowRelativeFormatting">Determines whether date time value should display relative values. E.g. Yesterday instead of actual date.</param>
        /// <returns>The date <see cref="string"/> representation.</returns>
        private string FormatDate(DateTime dateTime, DateTimeFormatLength formatLength, bool allowRelativeFormatting)
        {
            var defaultFormat = formatLength == DateTimeFormatLength.Long ? "D" : "d";

            if (allowRelativeFormatting)
                return FormatRelativeDate(dateTime, defaultFormat);

            return FormatAbsoluteDate(dateTime, defaultFormat);
        }

        /// <summary>Formats the date and time as date only.</summary>
        /// <param name="dateTime">The date time to format.</param>
        /// <param name="formatLength">Whether or not to format the date and time using their short or long representation.</param>
        /// <param name="allowRelativeFormatting">Determines whether date time value should display relative values. E.g. Yesterday instead of actual date.</param>
        /// <returns>The formatted date string.</returns>
        private string FormatDateWithoutYear(DateTime dateTime, DateTimeFormatLength formatLength, bool allowRelativeFormatting)
        {
            // Yesterday, today and tomorrow use the relative wording. Any other date, or any date
            // when relative formatting is off, uses the culture's format without a year.
            return !allowRelativeFormatting || !IsNearbyToday(dateTime)
                ? FormatDateWithoutYear(dateTime)
                : FormatDate(dateTime, formatLength, true);
        }

        /// <summary>Formats the time for the given DateTime value.</summary>
        /// <param name="dateTime">The date time.</param>
        /// <param name="showSeconds">Determines whether to display the time with seconds.</param>
        /// <returns>A formatted string displaying the time.</returns>
        private string FormatTime(DateTime dateTime, bool showSeconds)
        {
            return showSeconds ? dateTime.ToString("T", _deviceInfoProvider.FormatCulture) : dateTime.ToString("t", _deviceInfoProvider.FormatCulture);
        }

        /// <summary>Formats the interval for the specified start and end date.</summary>
        /// <param name="startDateTime">The start date.</param>
        /// <param name="endDateTime">The end date.</param>
        /// <param name="dateOnly">Whether the to skip formatting the time in intervals larger than 1 day.</param>
        /// <param name="allowRelativeFormatting">Determines whether date time value should display relative values. E.g. Yesterday instead of actual date.</param>
        /// <returns></returns>
        public string FormatInterval(DateTime? startDateTime, DateTime? endDateTime, bool dateOnly = false, bool allowRelativeFormatting = true)
        {
            var startString = "";
            var endString = "";

            // Intervals always omit seconds and use the short length.
            DateTimeFormatOption formatOptions = (dateOnly ? DateTimeFormatOption.DateOnly : DateTimeFormatOption.Complete) | DateTimeFormatOption.NoSeconds;

            if (startDateTime.HasValue)
                startString = FormatDateTime(startDateTime, formatOptions, DateTimeFormatLength.Short, allowRelativeFormatting);

            if (endDateTime.HasValue)
            {
                // An end on the same day as the start shows only its time, or nothing in date-only
                // mode, so the date is not repeated.
                if (startDateTime.HasValue && IsOnSameDay(endDateTime.Value, startDateTime.Value))
                {
                    if (!dateOnly)
                        endString = FormatTime(endDateTime.Value, false);
                }
                else
                {
                    endString = FormatDateTime(endDateTime, formatOptions, DateTimeFormatLength.Short, allowRelativeFormatting);
                }
            }

            // Empty parts are dropped, so a range with only one side set shows that side with no
            // dash.
            var parts = new[] { startString, endString }.Where(part => !String.IsNullOrEmpty(part));
            return string.Join(" – ", parts);
        }

        /// <summary>Formats the relative date.</summary>
        /// <param name="dateTime">The date time to format as relative date.</param>
        /// <param name="fallbackFormat">If no relative value can be used, fallback to this date format.</param>
        /// <returns>The relative date string</returns>
        private string FormatRelativeDate(DateTime dateTime, string fallbackFormat)
        {
            // Relative wording is limited to distances of -1, 0 and 1 days, so it never takes the
            // empty default branch below.
            if (IsNearbyToday(dateTime))
            {
                var relativeDistance = GetDistanceInDays(dateTime, _dateTimeInfoProvider.Now);
                return GetHumanReadableRelativeDistance(relativeDistance);
            }

            return FormatAbsoluteDate(dateTime, fallbackFormat);
        }

        /// <summary>Formats the absolute date.</summary>
        /// <param name="dateTime">The date time to format.</param>
        /// <param name="fallbackFormat">Fallback to this date format.</param>
        /// <returns>The absolute date string.</returns>
        private string FormatAbsoluteDate(DateTime dateTime, string fallbackFormat)
        {
            return dateTime.ToString(fallbackFormat, _deviceInfoProvider.FormatCulture);
        }

        /// <summary>Checks whether the given date time is nearby today.</summary>
        /// <param name="dateTime">The date time to check.</param>
        /// <returns>Whether the given date time is nearby the current date.</returns>
        private bool IsNearbyToday(DateTime dateTime)
        {
            // Both dates are compared at midnight, so within two days means yesterday, today or
            // tomorrow, whatever the times.
            return Math.Abs(GetDistanceInDays(dateTime, _dateTimeInfoProvider.Now)) < 2;
        }

        /// <summary>Gets the human readable relative distance.</summary>
        /// <param name="relativeDistance">Relative distance in days.</param>
        /// <returns>The human readable term for the relative distance.</returns>
        private string GetHumanReadableRelativeDistance(int relativeDistance)
        {
            switch (relativeDistance)
            {
                case -1:
                    return Strings.Yesterday;
                case 0:
                    return Strings.Today;
                case 1:
                    return Strings.Tomorrow;
                default:
                    return string.Empty;
            }
        }

        /// <summary>Formats a date without the year.</summary>
        /// <param name="dateTime">The date time to format.</param>
        /// <returns>The formatted string.</returns>
        private string FormatDateWithoutYear(DateTime dateTime)
        {
            var format = GetDateFormatWithoutYear();
            return dateTime.ToString(format, _deviceInfoProvider.FormatCulture);
        }

        /// <summary>Gets the date format without year for the current culture.</summary>
        /// <returns>The date format.</returns>
        private string GetDateFormatWithoutYear()
        {
            // Fixed patterns are kept for selected languages. Any other language uses the
            // culture's long date pattern, which may still contain the year.
            switch (_deviceInfoProvider.FormatCulture.LanguageCode)
            {
                case "cs":
                    return "dddd d. MMM";
                case "de":
                    return "dddd, d. MMM";
                case "en":
                    return "dddd, d MMM";
                case "es":
                    return "dddd, MMMM dd";
                case "fr":
                    return "dddd d MMM";
                case "hu":
                    return "MMM d., dddd";
                case "it":
                    return "dddd, d MMM";
                case "nl":
                    return "dddd d MMM";
                case "pt":
                    return "dddd, d 'de' MMM";
                case "ro":
                    return "dddd, d MMM";
                case "tr":
                    return "d MMMM dddd";
                default:
                    return _deviceInfoProvider.FormatCulture.DateTimeFormat.LongDatePattern;
            }
        }

        /// <summary>Determines whether the given value date time is on the same day as the target.</summary>
        /// <param name="sourceDateTime">The source date time value.</param>
        /// <param name="targetDateTime">The target date time value.</param>
        /// <returns>Whether the dates are on the same day.</returns>
        private static bool IsOnSameDay(DateTime sourceDateTime, DateTime targetDateTime)
        {
            return sourceDateTime.Date.Equals(targetDateTime.Date);
        }

        /// <summary>
        /// Gets the distance between two dates in days.
        /// </summary>
        /// <param name="dateTime">The target date.</param>
        /// <param name="originDateTime">The date to calculate the distance from.</param>
        /// <returns>The distance in days.</returns>
        private static int GetDistanceInDays(DateTime dateTime, DateTime originDateTime)
        {
            var origin = originDateTime.Date;
            dateTime = dateTime.Date;
            // Both times are at midnight, so the difference is a whole number of days apart from
            // daylight-saving effects on Local kinds. Rounding absorbs those small offsets.
            return (int)Math.Round((dateTime - origin).TotalDays);
        }
    }
}
