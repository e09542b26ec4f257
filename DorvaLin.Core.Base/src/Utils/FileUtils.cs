/*
 * Formats a byte count as a short size with decimal, 1000-based units.
 */
using System;
using System.Globalization;
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.Core.Base.Utils
{
    public static class FileUtils
    {
        public static string FormatFileSize(long bytes, IFormatProvider formatProvider = default)
        {
            if (bytes <= 0)
            {
                return Strings.GroupedValuesUnavailableValue;
            }

            if (bytes < 1000)
            {
                return $"{bytes} B";
            }

            // e counts powers of 1000 and picks the prefix: 1,500,000 bytes gives e = 2, unit M
            // and "1.5 MB", with the separator per culture; zero or negative counts return the
            // unavailable-value string instead.
            var e = (int) (Math.Log(bytes) / Math.Log(1000));
            var unit = "kMGTPE"[e - 1];
            var number = Math.Round(bytes / Math.Pow(1000, e), 1, MidpointRounding.AwayFromZero);

            return string.Format(formatProvider ?? CultureInfo.CurrentCulture, "{0:F1} {1}B", number, unit);
        }
    }
}
