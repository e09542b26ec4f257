/*
 * Widget value accessors for an appointment's start and end time fields, sharing one base class
 * that reads and writes a date-time field and follows the appointment's whole-day flag. While
 * whole-day is set, the time cannot be edited or shown, stored values are cut to midnight, and the
 * displayed date is shifted by WholeDayDateOffset: zero for start, minus one day for end. Date and
 * time setters undo that shift before storing. The base subscribes to the whole-day field in its
 * constructor and raises Changed when it changes, so Dispose must be called to unsubscribe.
 */
using System;
using VelreRa.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes.Accessors
{
    public static class AppointmentTimeFieldWidgetValueAccessors
    {
        public class AppointmentStartFieldWidgetValueAccessor : AppointmentTimeFieldWidgetValueAccessorBase
        {
            /// <summary>
            /// Start dates display as stored.
            /// </summary>
            protected override int WholeDayDateOffset => 0;

            public AppointmentStartFieldWidgetValueAccessor(IDateFormatter dateFormatter, IDateTimeInfoProvider dateTimeInfoProvider, ICoreField coreField, ICoreDataObject coreDataObject)
                : base(dateFormatter, dateTimeInfoProvider, coreField, coreDataObject)
            {
            }
        }

        public class AppointmentEndFieldWidgetValueAccessor : AppointmentTimeFieldWidgetValueAccessorBase
        {
            /// <summary>
            /// On whole-day appointments the end date displays one day earlier than stored: a
            /// stored end at midnight starting day 12 shows as day 11.
            /// </summary>
            protected override int WholeDayDateOffset => -1;

            public AppointmentEndFieldWidgetValueAccessor(IDateFormatter dateFormatter, IDateTimeInfoProvider dateTimeInfoProvider, ICoreField coreField, ICoreDataObject coreDataObject)
                : base(dateFormatter, dateTimeInfoProvider, coreField, coreDataObject)
            {
            }
        }

        public abstract class AppointmentTimeFieldWidgetValueAccessorBase : IDateTimeFieldWidgetValueAccessor
        {
            private readonly IDateFormatter _dateFormatter;
            private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
            private readonly ICoreField _coreField;
            private readonly ICoreField _wholeDayCoreField;

            protected abstract int WholeDayDateOffset { get;  }

            /// <summary>
            /// A null whole-day value counts as not whole-day.
            /// </summary>
            private bool WholeDay => _wholeDayCoreField.GetValue<bool?>() ?? false;
            /// <summary>
            /// The offset applies only while whole-day is set; otherwise Date equals the stored
            /// date.
            /// </summary>
            private int DateOffset => WholeDay ? WholeDayDateOffset : 0;

            public DateTime? DateTime
            {
                // Both get and set pass through ApplyDateTimeFormat, so while whole-day is set the
                // time part is dropped on read and on write.
                get => ApplyDateTimeFormat(_coreField.GetValue<DateTime?>());
                set => _coreField.SetValue(ApplyDateTimeFormat(value));
            }

            public DateTime? Date
            {
                get => DateTime?.Date.AddDays(DateOffset);
                set
                {
                    // Subtracts the offset the getter adds: for the end accessor on a whole-day
                    // appointment, picking day 11 stores day 12. A null value stays null, and null
                    // plus a TimeSpan is null, so the field is cleared.
                    var dateTime = value?.Date.AddDays(-DateOffset);
                    // Keeps the stored time of day, or the provider's current time of day when
                    // nothing is stored.
                    var time = Time ?? _dateTimeInfoProvider.TimeOfDay;
                    // Assigning through DateTime truncates to midnight when whole-day is set.
                    DateTime = dateTime + time;
                }
            }

            public TimeSpan? Time
            {
                get => DateTime?.TimeOfDay;
                set
                {
                    // Falls back to today when no date is set; the stored date is used without the
                    // display offset.
                    var dateTime = DateTime?.Date ?? _dateTimeInfoProvider.Today;
                    // A null time makes the sum null and clears the field.
                    var time = value;
                    DateTime = dateTime + time;
                }
            }

            public event EventHandler Changed;

            public bool DateEditable => true;
            /// <summary>
            /// Time is read-only for whole-day appointments; the same flag decides truncation in
            /// ApplyDateTimeFormat.
            /// </summary>
            public bool TimeEditable => !WholeDay;

            public bool ValueRemovable => false;

            public string FormattedDateTime
            {
                get
                {
                    // Whole-day shows only the offset-adjusted date, formatted with the final
                    // argument true unlike FormattedDate; otherwise the field's own display value
                    // is used.
                    if (WholeDay)
                        return _dateFormatter.FormatDateTime(Date, DateTimeFormatOption.DateWithoutYear | DateTimeFormatOption.DateOnly, DateTimeFormatLength.Short, true);
                    else
                        return _coreField.GetDisplayValue(ValueFormatOptions.Default);
                }
            }

            /// <summary>
            /// Uses the offset-adjusted Date, so an end date displays one day earlier on whole-day
            /// appointments.
            /// </summary>
            public string FormattedDate => _dateFormatter.FormatDateTime(Date, DateTimeFormatOption.DateWithoutYear | DateTimeFormatOption.DateOnly, DateTimeFormatLength.Short, false);

            public string FormattedTime
            {
                get
                {
                    // Whole-day appointments show no time.
                    if (WholeDay)
                        return string.Empty;
                    else
                        return _dateFormatter.FormatDateTime(DateTime, DateTimeFormatOption.DateWithoutYear | DateTimeFormatOption.TimeOnly, DateTimeFormatLength.Short, false);
                }
            }

            protected AppointmentTimeFieldWidgetValueAccessorBase(IDateFormatter dateFormatter, IDateTimeInfoProvider dateTimeInfoProvider, ICoreField coreField, ICoreDataObject coreDataObject)
            {
                _dateFormatter = dateFormatter;
                _dateTimeInfoProvider = dateTimeInfoProvider;
                _coreField = coreField;
                // The whole-day field is taken from the same data object as the edited field; the
                // subscription lasts until Dispose.
                _wholeDayCoreField = coreDataObject[FieldNames.Appointment.WholeDay];
                _wholeDayCoreField.ValueChanged += OnWholeDayChanged;
            }

            private DateTime? ApplyDateTimeFormat(DateTime? value)
            {
                // Truncation follows the current whole-day flag through TimeEditable.
                if (TimeEditable)
                    return value;
                else
                    return value?.Date;
            }

            private void OnWholeDayChanged(object sender, ValueChangedEventArgs eventArgs)
            {
                // Forwards the whole-day change as this accessor's Changed, since editability,
                // date offset and formatting all depend on that flag.
                Changed?.Invoke(this, eventArgs);
            }

            public void Dispose()
            {
                // Detaches the handler added in the constructor; without this the whole-day field
                // keeps a reference to the accessor.
                _wholeDayCoreField.ValueChanged -= OnWholeDayChanged;
            }
        }
    }
}
