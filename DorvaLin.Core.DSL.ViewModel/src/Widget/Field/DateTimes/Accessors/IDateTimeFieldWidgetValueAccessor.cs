/*
 * Declares a disposable accessor that reads and writes a nullable date-time value, either whole or
 * as separate date and time parts, and exposes editability, formatted strings and a Changed event.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes.Accessors
{
    public interface IDateTimeFieldWidgetValueAccessor : IDisposable
    {
        DateTime? DateTime { get; set; }

        DateTime? Date { get; set; }

        TimeSpan? Time { get; set; }

        bool DateEditable { get; }

        bool TimeEditable { get; }

        bool ValueRemovable { get; }

        string FormattedDateTime { get; }

        string FormattedDate { get; }

        string FormattedTime { get; }

        event EventHandler Changed;
    }
}
