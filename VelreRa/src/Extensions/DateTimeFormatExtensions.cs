using System;
using System.Globalization;

namespace VelreRa.Extensions
{
    public static class DateTimeFormatExtensions
    {
        /// <summary>
        /// The time in UTC as the server reads it, e.g. "2026-03-01T08:30:00Z". A Local or
        /// Unspecified value is taken as local time and converted.
        /// </summary>
        public static string ToUtcString(this DateTime dateTime)
        {
            return dateTime.ToUniversalTime().ToString(@"yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'", CultureInfo.InvariantCulture);
        }
    }
}
