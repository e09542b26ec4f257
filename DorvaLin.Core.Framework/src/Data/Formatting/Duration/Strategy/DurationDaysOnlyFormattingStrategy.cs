using JetBrains.Annotations;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Formatting.Duration.Strategy
{
    /// <summary>
    /// Duration format strategy which display the value in days.
    /// </summary>
    [UsedImplicitly]
    internal class DurationDaysOnlyFormattingStrategy : IDurationFormattingStrategy
    {
        /// <summary>
        /// Device information provider
        /// </summary>
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        /// <summary>
        /// Duration field converter
        /// </summary>
        private readonly IDurationConverter _durationConverter;

        /// <summary>Initializes a new instance of the <see cref="DurationDaysOnlyFormattingStrategy" /> class.</summary>
        /// <param name="deviceInfoProvider">The device information provider.</param>
        /// <param name="durationConverter">The Duration Converter instance.</param>
        public DurationDaysOnlyFormattingStrategy(IDeviceInfoProvider deviceInfoProvider, IDurationConverter durationConverter)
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
            // A null value yields null rather than "0.00", so an empty field stays empty.
            if (!valueToFormat.HasValue)
                return null;

            // Output always has two decimals in the device culture, with a single combined
            // singular/plural unit label. For a person-days definition the value is converted to
            // person days first.
            return _durationConverter.DurationToDays(valueToFormat.Value, fieldDefinition).ToString("0.00", _deviceInfoProvider.FormatCulture) + " " + Strings.DurationUnitDaySingularPlural;
        }
    }
}
