/*
 * A timed calendar record whose displayed start and end begin equal to its real dates and may be
 * changed later. It decides whether a header is shown and computes its horizontal placement from
 * the column assigned by its group.
 */
using System;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;


namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container
{
    public class CalendarDrawableRecord : DrawableRecord
    {
        public DateTime DisplayedStart { get; set; }

        public DateTime DisplayedEnd { get; set; }

        public bool NeedsHeader
        {
            // True when the displayed start is at most 30 minutes after the real start. For a 9:00
            // start, a displayed start of 9:20 gives true and 10:00 gives false.
            get { return DisplayedStart - StartDate <= TimeSpan.FromMinutes(30d); }
        }

        public CalendarDrawableRecord(DateTime startDate, DateTime endDate, ICoreDataObject dataObject, ISession session, Action<ICoreDataObject> tapHandlerAction, Func<ICoreDataObject, bool> navigatesOnTapFunc) : base(startDate, endDate, dataObject, session, tapHandlerAction, navigatesOnTapFunc)
        {
            DisplayedStart = startDate;
            DisplayedEnd = endDate;
        }

        public override void ArrangeItem(int columnCount)
        {
            // columnCount is the group's highest zero-based column index, so the +1 gives the
            // number of columns. With Columns 2, Column 1 and ColumnSpan 1, this gives a left of
            // 1/3 and a width of 2/3.
            var columnWidth = (1.0/(columnCount + 1));

            LeftPercentage = columnWidth*Column;
            WidthPercentage = columnWidth*(ColumnSpan + 1);
        }
    }
}
