/*
 * Formats a nullable date-time as long or short text, or an interval between two; relative
 * formatting can be switched off, and intervals can show dates only.
 */
using System;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Formatting.Date
{
    public enum DateTimeFormatLength
    {
        Long,
        Short
    }

    public interface IDateFormatter
    {
        string FormatDateTime(
            DateTime? dateTime, DateTimeFormatOption formatOptions, DateTimeFormatLength formatLength, bool allowRelativeFormatting = true);

        string FormatInterval(DateTime? startDateTime, DateTime? endDateTime, bool dateOnly = false, bool allowRelativeFormatting = true);
    }
}
