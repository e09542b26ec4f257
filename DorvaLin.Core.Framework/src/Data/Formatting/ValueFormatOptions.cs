/*
 * Bit flags for value formatting, combined with bitwise OR; for example FormatAsPercent |
 * UseThousandSeparators is 2 + 16 = 18, and Default is zero.
 */
using System;

namespace DorvaLin.Core.Framework.Data.Formatting
{
    [Flags]
    public enum ValueFormatOptions
    {
        Default = 0,
        TrimNonSignificantDecimalDigits = 1,
        FormatAsPercent = 1 << 1,
        UseLongDateFormat = 1 << 2,
        DoNotUseRelativeDates = 1 << 3,
        UseThousandSeparators = 1 << 4,
        DayOnlyDurationsAndPersonDays = 1 << 5,
        HumanReadableFileSizes = 1 << 6,
        NoSuffix = 1 << 7
    }
}
