/*
 * Tests whether two start/end intervals overlap, treating them as half-open. Intervals that only
 * touch do not intersect: 9–10 and 10–11 do not overlap, but 9–10 and 9:30–11 do.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container.Interface;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container
{
    public static class IntersectingExtensions
    {
        public static bool Intersects(this IIntersectingInterval firstCalendarItem, IIntersectingInterval secondCalendarItem)
        {
            return !NotIntersecting(firstCalendarItem, secondCalendarItem);
        }

        private static bool NotIntersecting(IIntersectingInterval firstTimeRange, IIntersectingInterval secondTimeRange)
        {
            // Two intervals are apart when either one starts at or after the other ends. Using >=
            // is what lets intervals that merely touch share a column.
            return firstTimeRange.StartDate >= secondTimeRange.EndDate || secondTimeRange.StartDate >= firstTimeRange.EndDate;
        }
    }
}
