using JetBrains.Annotations;
using LorleRix.DomainEntity.Schema;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Formatting.Duration.Strategy;

namespace DorvaLin.Core.Framework.Data.Formatting.Duration
{
    /// <summary>
    /// Default implementation <see cref="IDurationFieldFormatter"/> for retrieving the correct formatting strategy and applying to a given duration field.
    /// </summary>
    [UsedImplicitly]
    internal class DurationFieldFormatter : IDurationFieldFormatter
    {
        /// <summary>
        /// Default duration format.
        /// </summary>
        private readonly DefaultDurationFormattingStrategy _defaultStrategy;

        /// <summary>
        /// Duration format strategy which include seconds.
        /// </summary>
        private readonly DurationWithSecondsFormattingStrategy _durationWithSecondsStrategy;

        /// <summary>
        /// Duration format strategy which exclude seconds.
        /// </summary>
        private readonly DurationWithoutSecondsFormattingStrategy _durationWithoutSecondsStrategy;

        /// <summary>
        /// Duration format strategy which displays days only.
        /// </summary>
        private readonly DurationDaysOnlyFormattingStrategy _durationDaysOnlyStrategy;

        /// <summary>
        /// Person days duration format strategy which include seconds.
        /// </summary>
        private readonly PersonDaysDurationWithSecondsFormattingStrategy _personDaysWithSecondsStrategy;

        /// <summary>
        /// Person days duration format strategy which exclude seconds.
        /// </summary>
        private readonly PersonDaysDurationWithoutSecondsFormattingStrategy _personDaysWithoutSecondsStrategy;

        /// <summary>
        /// Person days duration format strategy which displays days only.
        /// </summary>
        private readonly PersonDaysDurationDaysOnlyFormattingStrategy _personDaysDurationDaysOnlyStrategy;

        /// <summary>Initializes a new instance of the <see cref="DurationFieldFormatter" /> class.</summary>
        /// <param name="deviceInfoProvider">The device info.</param>
        /// <param name="durationConverter">The converter for duration and time spans.</param>
        public DurationFieldFormatter(IDeviceInfoProvider deviceInfoProvider, IDurationConverter durationConverter)
        {
            _defaultStrategy = new DefaultDurationFormattingStrategy();
            _durationWithSecondsStrategy = new DurationWithSecondsFormattingStrategy(durationConverter);
            _durationWithoutSecondsStrategy = new DurationWithoutSecondsFormattingStrategy(durationConverter);
            _durationDaysOnlyStrategy = new DurationDaysOnlyFormattingStrategy(deviceInfoProvider, durationConverter);

            _personDaysWithSecondsStrategy = new PersonDaysDurationWithSecondsFormattingStrategy(durationConverter);
            _personDaysWithoutSecondsStrategy = new PersonDaysDurationWithoutSecondsFormattingStrategy(durationConverter);
            _personDaysDurationDaysOnlyStrategy = new PersonDaysDurationDaysOnlyFormattingStrategy(deviceInfoProvider, durationConverter);
        }

        /// <summary>Format the specified duration value.</summary>
        /// <param name="value">Duration value.</param>
        /// <param name="fieldDefinition">The field definition.</param>
        /// <param name="daysOnly">if set to <c>true</c> then use the days only formatting, otherwise use the standard formatting.</param>
        /// <returns>The Formatted duration value.</returns>
        public string Format(double? value, IFieldDefinition fieldDefinition, bool daysOnly = false)
        {
            // With no definition there are no format options, so the raw number is shown in the
            // invariant culture.
            if (fieldDefinition == null)
                return _defaultStrategy.GetFormattedDurationValue(value, null);

            var formatOption = fieldDefinition.FormatOption;

            // The custom field type is checked before the format options. It still works when
            // FormatOption is null, in which case it defaults to no seconds.
            if (fieldDefinition.CustomFieldType == CustomFieldType.PersonDays)
            {
                if (daysOnly)
                    return _personDaysDurationDaysOnlyStrategy.GetFormattedDurationValue(value, fieldDefinition);

                // A person-days field without options omits seconds. For the other branches, a
                // missing option goes to the default strategy.
                if (!formatOption.HasValue || formatOption.Value.HasFlag(FormatOption.HIDE_SECONDS))
                    return _personDaysWithoutSecondsStrategy.GetFormattedDurationValue(value, fieldDefinition);

                return _personDaysWithSecondsStrategy.GetFormattedDurationValue(value, fieldDefinition);
            }

            // This should not happen. Normally the format option cannot be NULL but we need this piece of code in case this ever happens.
            if (!formatOption.HasValue)
                return _defaultStrategy.GetFormattedDurationValue(value, fieldDefinition);

            // Person-day flags must be checked before the generic Duration flag. If both were set,
            // testing Duration first would format the value as 24-hour days.
            if (formatOption.Value.HasFlag(FormatOption.PERSONDAYSITD) || formatOption.Value.HasFlag(FormatOption.PERSONDAYSCAS))
            {
                if (daysOnly)
                    return _personDaysDurationDaysOnlyStrategy.GetFormattedDurationValue(value, fieldDefinition);
                if (formatOption.Value.HasFlag(FormatOption.HIDE_SECONDS))
                    return _personDaysWithoutSecondsStrategy.GetFormattedDurationValue(value, fieldDefinition);
                return _personDaysWithSecondsStrategy.GetFormattedDurationValue(value, fieldDefinition);
            }

            // Options that carry no duration flag fall through to the plain numeric output below.
            if (formatOption.Value.HasFlag(FormatOption.DURATION))
            {
                if (daysOnly)
                    return _durationDaysOnlyStrategy.GetFormattedDurationValue(value, fieldDefinition);
                if (formatOption.Value.HasFlag(FormatOption.HIDE_SECONDS))
                    return _durationWithoutSecondsStrategy.GetFormattedDurationValue(value, fieldDefinition);
                return _durationWithSecondsStrategy.GetFormattedDurationValue(value, fieldDefinition);
            }

            return _defaultStrategy.GetFormattedDurationValue(value, fieldDefinition);
        }
    }
}
