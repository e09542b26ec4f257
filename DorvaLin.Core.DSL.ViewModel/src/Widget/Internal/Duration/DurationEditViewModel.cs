/*
 * Edits a duration as separate day, hour, minute and second values held in the standalone form
 * context. Initialize splits the context's TimeSpan into the four fields. Each field setter then
 * rebuilds the TimeSpan from all four, writes it back to the context, and raises change notices
 * for itself and PreviewText. The preview converts that TimeSpan with the field definition and
 * formats it.
 */
using System;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal.Duration;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Duration;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.Duration
{
    public class DurationEditViewModel : WidgetViewModel<IDurationEditDefiniton>
    {
        private readonly IDurationConverter _durationConverter;
        private readonly IDurationFieldFormatter _durationFieldFormatter;

        private int _day;

        public int Day
        {
            get => _day;
            set
            {
                // Only the 999 upper limit is applied here; the other setters store their value as
                // given.
                _day = Math.Min(value, DayMaxValue);
                SetDuration();
                OnPropertyChanged();
                OnPropertyChanged(nameof(PreviewText));
            }
        }
        
        private int _hour;

        public int Hour
        {
            get => _hour;
            set
            {
                _hour = value;
                SetDuration();
                OnPropertyChanged();
                OnPropertyChanged(nameof(PreviewText));
            }
        }
        
        private int _minute;

        public int Minute
        {
            get => _minute;
            set
            {
                _minute = value;
                SetDuration();
                OnPropertyChanged();
                OnPropertyChanged(nameof(PreviewText));
            }
        }
        
        private int _second;

        public int Second
        {
            get => _second;
            set
            {
                _second = value;
                SetDuration();
                OnPropertyChanged();
                OnPropertyChanged(nameof(PreviewText));
            }
        }

        /// <summary>
        /// Seconds are shown unless the field's format option has HIDE_SECONDS. A missing format
        /// option becomes the enum's default value.
        /// </summary>
        public bool SecondsVisibility => !FormatOption.HasFlag(FormatOption.HIDE_SECONDS);
        public int DayMaxValue => 999;
        public int DayMinValue => 0;
        public int HourMaxValue => GetHourMaxValue();
        public int HourMinValue => 0;
        public int MinuteMaxValue => 59;
        public int MinuteMinValue => 0;
        public int SecondMaxValue => 59;
        public int SecondMinValue => 0;

        public string PreviewText => GetFormattedPreviewText();

        /// <summary>
        /// The owner form's source intent must be a StandaloneFormIntentDefinition holding a
        /// DurationEditStandaloneFormContext; otherwise these casts throw InvalidCastException.
        /// </summary>
        private DurationEditStandaloneFormContext FormContext
            => (DurationEditStandaloneFormContext) ((StandaloneFormIntentDefinition) OwnerForm.SourceIntent).FormContext;
        
        private FormatOption FormatOption => FormContext.FieldDefinition.FormatOption.GetValueOrDefault();
        private bool IsDayPersonDay => FormContext.FieldDefinition.IsDayPersonDay();

        public DurationEditViewModel(
            IDurationConverter durationConverter,
            IDurationFieldFormatter durationFieldFormatter)
        {
            _durationConverter = durationConverter;
            _durationFieldFormatter = durationFieldFormatter;
        }

        private string GetFormattedPreviewText()
        {
            var value = _durationConverter.TimeSpanToDuration(FormContext.Duration, FormContext.FieldDefinition);
            return _durationFieldFormatter.Format(value, FormContext.FieldDefinition);
        }
        
        public override void Initialize()
        {
            base.Initialize();

            // The TimeSpan is copied first because setting Day already overwrites the context
            // duration using the hour, minute and second fields, which are not loaded yet.
            // Math.Max clamps negative components to zero, so a span of -1 h -30 min loads as 0 h
            // 0 min.
            var timeSpan = FormContext.Duration;
            Day = Math.Max(DayMinValue, timeSpan.Days);
            Hour = Math.Max(HourMinValue, timeSpan.Hours);
            Minute = Math.Max(MinuteMinValue, timeSpan.Minutes);
            Second = Math.Max(SecondMinValue, timeSpan.Seconds);
        }

        private void SetDuration()
        {
            FormContext.Duration = new System.TimeSpan(Day, Hour, Minute, Second);
        }

        /// <summary>
        /// For person-day fields, one calendar day is run through the converter and read back as
        /// days. If the result is a whole number of hours below one day, for example exactly 8
        /// hours, the hour limit becomes 7. In every other case the limit is 23.
        /// </summary>
        private int GetHourMaxValue()
        {
            if (IsDayPersonDay)
            {
                var dayTimeSpan = System.TimeSpan.FromDays(_durationConverter.TimeSpanToDuration(
                    System.TimeSpan.FromDays(1),
                    FormContext.FieldDefinition));

                if (dayTimeSpan.Days == 0 && dayTimeSpan.Hours > 0 && dayTimeSpan.Minutes == 0 &&
                    dayTimeSpan.Seconds == 0)
                {
                    return dayTimeSpan.Hours - 1;
                }
            }

            return 23;
        }
    }
}
