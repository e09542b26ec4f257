/*
 * Places a record vertically. Its top Y and its height come from the row height provider, based on
 * the record's start and end dates. The X coordinate already set on the record is kept.
 */
using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container
{
    public static class DrawableCalendarRecordExtensions
    {
        public static void SetTopYPosition(this DrawableRecordBase drawableRecord, ICalendarRowHeightProvider rowHeightProvider)
        {
            // A new CrossPoint is built with the current X, because only Y changes. The explicit
            // int cast truncates the provider's position.
            drawableRecord.TopPosition = new CrossPoint(
                drawableRecord.TopPosition.X,
                (int)rowHeightProvider.GetPositionOf(drawableRecord.StartDate));
        }

        public static void SetHeight(this DrawableRecordBase drawableRecord, ICalendarRowHeightProvider rowHeightProvider)
        {
            drawableRecord.Height = rowHeightProvider.CalculateItemHeight(drawableRecord.StartDate, drawableRecord.EndDate);
        }
    }
}
