/*
 * Reads and writes a date-time field's value as a whole, as a date part or as a time part, and
 * formats it for display. The date and time setters rebuild the full value and send it through the
 * DateTime setter. That setter drops the time of day when the field's format option is date only.
 * Derived classes decide only whether the value may be removed.
 */
using System;
using VelreRa.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.Formatting.Date;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes.Accessors
{
    public abstract class DateTimeFieldWidgetValueAccessorBase : IDateTimeFieldWidgetValueAccessor, IDisposable
    {
        private readonly IDateFormatter _dateFormatter;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        protected readonly ICoreField CoreField;

        public DateTime? DateTime
        {
            // Stripping the time on read as well as on write keeps a date-only field at midnight
            // even if the stored value has a time.
            get => ApplyDateTimeFormat(CoreField.GetValue<DateTime?>());
            set => CoreField.SetValue(ApplyDateTimeFormat(value));
        }

        public DateTime? Date
        {
            get => DateTime?.Date;
            set
            {
                var date = value?.Date;
                // An empty field takes the current time of day. A null date makes the sum null,
                // which clears the field.
                var time = Time ?? _dateTimeInfoProvider.TimeOfDay;

                DateTime = date + time;
            }
        }

        public TimeSpan? Time
        {
            get => DateTime?.TimeOfDay;
            set
            {
                // An empty field takes today's date, so setting 14:30 on it stores today at 14:30.
                // Setting null clears the whole value, not just the time.
                var date = Date ?? _dateTimeInfoProvider.Today;
                TimeSpan? time = value;

                DateTime = date + time;
            }
        }

        /// <summary>
        /// A time-only field blocks date editing and a date-only field blocks time editing; with
        /// neither flag set, both parts are editable.
        /// </summary>
        public bool DateEditable => !CoreField.Definition.DateTimeFormatOption.HasFlag(LorleRix.DomainEntity.DateTimeFormatOption.TimeOnly);

        public bool TimeEditable => !CoreField.Definition.DateTimeFormatOption.HasFlag(LorleRix.DomainEntity.DateTimeFormatOption.DateOnly);
        
        public abstract bool ValueRemovable { get; }

        public string FormattedDateTime => CoreField.GetDisplayValue(ValueFormatOptions.Default);

        public string FormattedDate => _dateFormatter.FormatDateTime(DateTime, LorleRix.DomainEntity.DateTimeFormatOption.DateOnly, DateTimeFormatLength.Short);

        public string FormattedTime => _dateFormatter.FormatDateTime(DateTime, LorleRix.DomainEntity.DateTimeFormatOption.TimeOnly | LorleRix.DomainEntity.DateTimeFormatOption.NoSeconds, DateTimeFormatLength.Short);

        public event EventHandler Changed
        {
            add { }
            remove { }
        }

        protected DateTimeFieldWidgetValueAccessorBase(IDateFormatter dateFormatter, IDateTimeInfoProvider dateTimeInfoProvider, ICoreField coreField)
        {
            _dateFormatter = dateFormatter;
            _dateTimeInfoProvider = dateTimeInfoProvider;

            CoreField = coreField;
        }

        private DateTime? ApplyDateTimeFormat(DateTime? value)
        {
            if (TimeEditable) {
                return value;
            }

            return value?.Date;
        }

        public void Dispose()
        {
            // Do nothing
        }
    }
}
