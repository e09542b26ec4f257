/*
 * Formats DateTime values as backend timestamp strings, using quoted literal separators and the
 * invariant culture so the output is the same on any locale.
 */
using System;
using System.Globalization;

namespace LorleRix.Backend.Utils
{
    public static class BackendDateTimeUtils
    {
        public static string FormatAsBackendUtcDateTimeString(DateTime dateTime)
        {
            // ToUniversalTime treats Unspecified as local time; for example 14:30 local at UTC+2
            // becomes "...T12:30:00Z".
            return dateTime.ToUniversalTime().ToString(@"yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'", CultureInfo.InvariantCulture);
        }

        public static string FormatAsBackendLocalDateTimeString(this DateTime dateTime)
        {
            DateTime localTime;
            // Unspecified is relabelled as local without shifting the clock, while Utc is
            // converted; for example 12:30 Utc at UTC+2 gives "...T14:30:00+02:00".
            switch (dateTime.Kind)
            {
                case DateTimeKind.Unspecified:
                    localTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Local);
                    break;
                case DateTimeKind.Utc:
                    localTime = dateTime.ToLocalTime();
                    break;
                default:
                    localTime = dateTime;
                    break;
            }

            return localTime.ToString(@"yyyy'-'MM'-'dd'T'HH':'mm':'sszzz", CultureInfo.InvariantCulture);
        }
    }
}
