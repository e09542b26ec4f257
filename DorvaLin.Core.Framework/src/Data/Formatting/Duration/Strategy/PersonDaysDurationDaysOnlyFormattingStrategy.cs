using JetBrains.Annotations;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Formatting.Duration.Strategy
{
    /// <summary>
    /// Person days duration format strategy which display the value in days (by using this format key the value is already in person days).
    /// </summary>
    [UsedImplicitly]
    internal class PersonDaysDurationDaysOnlyFormattingStrategy : IDurationFormattingStrategy
    {
        /// <summary>
        /// Device information provider
        /// </summary>
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        /// <summary>
        /// Duration field converter
        /// </summary>
        private readonly IDurationConverter _durationConverter;

        /// <summary>Initializes a new instance of the <see cref="PersonDaysDurationDaysOnlyFormattingStrategy" /> class.</summary>
        /// <param name="deviceInfoProvider">The device information provider.</param>
        /// <param name="durationConverter">The Duration Converter instance.</param>
        public PersonDaysDurationDaysOnlyFormattingStrategy(IDeviceInfoProvider deviceInfoProvider, IDurationConverter durationConverter)
        {
            _deviceInfoProvider = deviceInfoProvider;
            _durationConverter = durationConverter;
        }

        /// <summary>Get the formatted duration value.</summary>
        /// <param name="valueToFormat">Value to be formatted.</param>
        /// <param name="fieldDefinition">The field definition</param>
        /// <returns>The formatted value.</returns>
        public string GetFormattedDurationValue(double? valueToFormat, IFieldDefinition fieldDefinition)
        {
            if (!valueToFormat.HasValue)
                return null;

            // This matches the plain days-only strategy but uses the person-day label.
            // DurationToDays returns the value unchanged for non-person-day definitions.
            return _durationConverter.DurationToDays(valueToFormat.Value, fieldDefinition).ToString("0.00", _deviceInfoProvider.FormatCulture) + " " + Strings.DurationUnitPersonDay;
        }
    }
}
