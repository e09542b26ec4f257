using System;
using System.Text;
using JetBrains.Annotations;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.Core.Framework.Data.Formatting.Duration.Strategy
{
    /// <summary>
    /// Duration format strategy base which defines what is the duration value and how will be displayed.
    /// </summary>
    [UsedImplicitly]
    internal abstract class DurationFormattingStrategyBase : IDurationFormattingStrategy
    {
        /// <summary>
        /// Duration field converter
        /// </summary>
        private readonly IDurationConverter _durationConverter;

        /// <summary>Get the option which determines whether to include or exclude the seconds.</summary>
        [UsedImplicitly]
        protected abstract bool NeedSeconds { get; }

        /// <summary>
        /// User Interface label to be used for plural. Virtual method to be overridden when neccessary.
        /// </summary>
        protected virtual string DayPluralLabel => Strings.DurationUnitDayPlural;

        /// <summary>
        /// User Interface label to be used for singular. Virtual method to be overridden when neccessary.
        /// </summary>
        protected virtual string DaySingularLabel => Strings.DurationUnitDaySingular;

        /// <summary>Initializes a new instance of the <see cref="DurationFormattingStrategyBase" /> class.</summary>
        /// <param name="durationConverter">The Duration Converter instance.</param>
        public DurationFormattingStrategyBase(IDurationConverter durationConverter) => _durationConverter = durationConverter;

        /// <summary>Get the formatted duration value.</summary>
        /// <param name="valueToFormat">Value to be formatted.</param>
        /// <param name="fieldDefinition">The field definition.</param>
        /// <returns>The formatted value.</returns>
        public string GetFormattedDurationValue(double? valueToFormat, IFieldDefinition fieldDefinition)
        {
            // Null stays null. Zero is handled separately, because every component would be 0 and
            // the AddLabel calls below would produce an empty string.
            if (!valueToFormat.HasValue) return null;
            if (valueToFormat.Value == 0) return "0 " + Strings.DurationUnitMinutePlural;

            // Zero components are skipped, and each non-empty part ends with a space that the
            // final Trim removes.
            string AddLabel(int value, string singularUnit, string pluralUnit)
            {
                if (value == 0)
                    return string.Empty;

                return Math.Abs(value) == 1 ? $"{value:0} {singularUnit} " : $"{value:0} {pluralUnit} ";
            }

            // Only the magnitude is converted, so all components are non-negative, and the sign is
            // written once as a prefix.
            var timeSpan = _durationConverter.DurationToTimeSpan(Math.Abs(valueToFormat.Value), fieldDefinition);

            var result = new StringBuilder();

            if (valueToFormat.Value < 0)
                result.Append("-");
            result.Append(AddLabel(timeSpan.Days, DaySingularLabel, DayPluralLabel));
            result.Append(AddLabel(timeSpan.Hours, Strings.DurationUnitHourSingular, Strings.DurationUnitHourPlural));
            result.Append(AddLabel(timeSpan.Minutes, Strings.DurationUnitMinuteSingular, Strings.DurationUnitMinutePlural));
            // Without seconds, a value under one minute but above zero comes out empty, or as "-"
            // alone for a negative value.
            if (NeedSeconds)
                result.Append(AddLabel(timeSpan.Seconds, Strings.DurationUnitSecondSingular, Strings.DurationUnitSecondPlural));

            return result.ToString().Trim();
        }
    }
}
