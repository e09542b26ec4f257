/*
 * Carries the date and time of a double tap on the calendar and a whole-day flag; both are fixed
 * at construction.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar
{
    public sealed class DoubleTappedOnCalendarEventArgs
    {
        public DateTime DateTime { get; private set; }
        public bool WholeDay { get; private set; }

        public DoubleTappedOnCalendarEventArgs(DateTime dateTime, bool wholeDay)
        {
            DateTime = dateTime;
            WholeDay = wholeDay;
        }
    }
}
