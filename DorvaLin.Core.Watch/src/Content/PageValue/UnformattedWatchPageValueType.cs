/*
 * Enumerates six date and time shapes, three of which omit the year.
 */
namespace DorvaLin.Core.Watch.Content.PageValue
{
    public enum UnformattedWatchPageValueType
    {
        Date,
        Time,
        DateTime,
        DayWithoutYear,
        LongDayWithoutYear,
        DateTimeWithoutYear
    }
}
