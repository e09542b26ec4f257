using System;
using JetBrains.Annotations;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Base.Session;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.Framework.Data.Formatting.Duration
{
    /// <summary>
    /// Gives access to means for converting durations into time spans and reverse.
    /// </summary>
    [UsedImplicitly]
    internal class DurationConverter : IDurationConverter
    {
        /// <summary>
        /// Default value for person day duration (in ITD)
        /// </summary>
        private const double DEFAULT_PERSON_DAY_HOURS_ITD = 8;

        /// <summary>
        /// Default value for person day duration (in ZALDETOR)
        /// </summary>
        private const double DEFAULT_PERSON_DAY_HOURS_ZALDETOR = 24;

        /// <summary>
        /// The session
        /// </summary>
        private readonly ISession _session;

        /// <summary>Initializes a new instance of the <see cref="DurationConverter" /> class.</summary>
        /// <param name="session">The session.</param>
        public DurationConverter(ISession session) => _session = session;

        /// <summary>
        /// Converts a duration field value into its time span representation.
        /// </summary>
        /// <param name="duration">The duration value.</param>
        /// <param name="fieldDefinition">The field definition.</param>
        /// <returns/>
        public TimeSpan DurationToTimeSpan(double duration, IFieldDefinition fieldDefinition)
        {
            // Person-day fields, whether flagged by a format option or by custom field type, are
            // split by configured working hours; every other duration is read as plain 24-hour
            // days.
            if (IsPersonDaysDurationField(fieldDefinition))
                return PersonDayDurationIntoTimeSpan(duration, fieldDefinition.FormatOption);

            return ConvertDaysToTimeSpanRounded(duration);
        }

        /// <summary>
        /// Converts the fields duration value into person days
        /// </summary>
        /// <param name="duration">The duration value.</param>
        /// <param name="fieldDefinition"></param>
        /// <returns/>
        public double DurationToDays(double duration, IFieldDefinition fieldDefinition)
        {
            if (!IsPersonDaysDurationField(fieldDefinition))
                return duration;

            // The stored value is in calendar days, so it goes to hours and is divided by working
            // hours. Example: 0.5 days is 12 h, and with 8 working hours that is 1.5 person days.
            return ConvertDaysToTimeSpanRounded(duration).TotalHours / GetWorkingHoursPerDay(fieldDefinition.FormatOption);
        }

        /// <summary>
        /// Converts a given time span to the specific duration value.
        /// </summary>
        /// <param name="timeSpan">The time span.</param>
        /// <param name="fieldDefinition">The field definition.</param>
        /// <returns/>
        public double TimeSpanToDuration(TimeSpan timeSpan, IFieldDefinition fieldDefinition)
        {
            if (IsPersonDaysDurationField(fieldDefinition))
                return PersonDayTimeSpanToDuration(timeSpan, fieldDefinition.FormatOption);

            // This is the inverse of the plain path: 1 day 6 hours gives 1.25.
            return timeSpan.TotalDays;
        }

        /// <summary>
        /// Converts the given field value into a 24h time span representation.
        /// </summary>
        /// <param name="duration">The duration value.</param>
        /// <returns/>
        public TimeSpan ConvertFieldValueTo24HTimeSpan(double duration) => ConvertDaysToTimeSpanRounded(duration);

        /// <summary>
        /// Checks whether the given field uses a person days duration format.
        /// </summary>
        /// <param name="fieldDefinition">The field definition.</param>
        /// <returns/>
        private bool IsPersonDaysDurationField(IFieldDefinition fieldDefinition)
        {
            if (fieldDefinition != null)
            {
                if (fieldDefinition.FormatOption.HasValue)
                {
                    // Either ZALDETOR person-day flag is enough on its own; the custom field type below
                    // is a second, independent way to qualify.
                    if (fieldDefinition.FormatOption.Value.HasFlag(FormatOption.PERSONDAYSITD) ||
                        fieldDefinition.FormatOption.Value.HasFlag(FormatOption.PERSONDAYSCAS))
                    {
                        return true;
                    }
                }
            }
            // A null field definition is never a person-day field, so callers without a definition
            // get the 24-hour conversion.
            return fieldDefinition != null && fieldDefinition.CustomFieldType == CustomFieldType.PersonDays;
        }

        /// <summary>
        /// Converts duration days into a container with person days.
        /// </summary>
        /// <param name="duration">The duration value.</param>
        /// <param name="formatOption">The field format option.</param>
        /// <returns/>
        private TimeSpan PersonDayDurationIntoTimeSpan(double duration, FormatOption? formatOption)
        {
            // The stored days are first turned into real hours, then split into whole working days
            // plus leftover hours.
            double workingHoursPerDay = GetWorkingHoursPerDay(formatOption);
            double durationInHours = ConvertDaysToTimeSpanRounded(duration).TotalHours;

            // Example with 8 working hours: 0.75 stored days is 18 h, giving 2 person days and a 2
            // h remainder.
            double days = Math.Floor(durationInHours/workingHoursPerDay);
            TimeSpan remainder = TimeSpan.FromHours(durationInHours % workingHoursPerDay);
            // The whole person days are stored in TimeSpan.Days so formatters can label them as
            // days. The remainder is below the working-hour length and so fits in Hours, Minutes
            // and Seconds. Milliseconds are dropped.
            return new TimeSpan((int) days, remainder.Hours, remainder.Minutes, remainder.Seconds);
        }

        /// <summary>
        /// Converts a given time span into days.
        /// </summary>
        /// <param name="value">The value to be converted.</param>
        /// <param name="formatOption">The field format option.</param>
        /// <returns/>
        private double PersonDayTimeSpanToDuration(TimeSpan value, FormatOption? formatOption)
        {
            double workingHoursPerDay = GetWorkingHoursPerDay(formatOption);
            // Each whole day of the span counts as one person day, not as 24 hours, while the
            // sub-day part keeps its real length.
            int days = value.Days;
            double timeSpanOfPersonDaysInHours = days * workingHoursPerDay;

            // Example with 8 working hours: 2 days 3 hours becomes 2×8 + 3 = 19 h, stored as 19/24
            // days.
            TimeSpan timespanRemainingHours = value.Add(TimeSpan.FromHours(timeSpanOfPersonDaysInHours).Add(-TimeSpan.FromDays(days)));
            return timespanRemainingHours.TotalDays;
        }

        /// <summary>
        /// Get the required working hours per day configured by user.
        /// </summary>
        /// <param name="formatOption">The field format option</param>
        /// <returns/>
        private double GetWorkingHoursPerDay(FormatOption? formatOption)
        {
            // The session settings or activities may be absent. In that case the ITD fallback of 8
            // hours is used.
            var activities = _session.Settings?.Activities;
            var useItdWorkingHours = activities?.ZaldetorPersonDaysUseItdWorkingHours ?? false;
            // ZALDETOR "no seconds" person days span a full 24 hours unless the setting tells them to
            // use ITD working hours.
            if (formatOption.HasValue && formatOption.Value.HasFlag(FormatOption.PERSONDAYSCAS) && !useItdWorkingHours)
                return DEFAULT_PERSON_DAY_HOURS_ZALDETOR;

            // Only a configured positive value is accepted. Zero or a negative value would break
            // the division and modulo in the callers, so it falls back to 8.
            if (activities != null && activities.ItdWorkingHoursPerDay.HasValue && activities.ItdWorkingHoursPerDay.Value > 0)
                return activities.ItdWorkingHoursPerDay.Value;

            return DEFAULT_PERSON_DAY_HOURS_ITD;
        }


        /// <summary>
        /// Converts a given field value into a 24h TimeSpan representation.
        /// This method should be used for all duration fields. Please don't use it for person day duration fields as they already
        /// have a TimeSpan representation that doesn't need to be converted.
        /// Please note that this method tries to round the given days duration to seconds (if it is commonly dividable). 
        /// So, if you make a conversion from this field into another format e.g. day, hours, seconds this value will be lost.
        /// If this not required please do call the client-side TimespanField.ConvertFieldValueTo24HTimeSpan method without using
        /// this rounding capability.
        /// </summary>
        /// <param name="duration">The duration value.</param>
        /// <returns/>
        private TimeSpan ConvertDaysToTimeSpanRounded(double duration)
        {
            // Storing days as a double can leave a value just under a whole second, such as 0.999
            // ms short. Without the correction below, the Seconds component would show one less.
            var result = TimeSpan.FromDays(duration);

            // Round to seconds takes what is specified in the access database by the LorleRix.
            // So, will skip this step if milliseconds are not used / defined.
            if (result.Milliseconds != 999)
                return result;

            // This is the sub-second part in ticks. Only that part is examined for rounding.
            long milliSecondsTicks = result.Ticks % TimeSpan.TicksPerSecond;
            long ticksUntilSecond = TimeSpan.TicksPerSecond - milliSecondsTicks;

            // Only values less than one millisecond below the next full second are rounded up.
            const long threshold = TimeSpan.TicksPerMillisecond;
            // Example: 9,995,000 sub-second ticks leave 5,000 ticks (0.5 ms) to the next second,
            // which is below 10,000, so the value is rounded up to the full second.
            return ticksUntilSecond < threshold ? result.Add(TimeSpan.FromTicks(ticksUntilSecond)) : result;
        }
    }
}
