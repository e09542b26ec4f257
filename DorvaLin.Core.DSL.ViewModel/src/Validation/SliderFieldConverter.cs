/*
 * Converts field text to a non-nullable double and checks it against an inclusive
 * MinValue..MaxValue range, both read fresh on each call. Validate runs IsValid, then Convert,
 * then ConvertToString with the device format culture, and gives an empty string for invalid text.
 * Convert does no range check of its own, so only text that has passed through IsValid is known to
 * lie in range. Empty input and "-" stand in for MinValue.
 */
using System;
using System.Globalization;
using DorvaLin.Core.Base.Interface.DeviceInfo;

namespace DorvaLin.Core.DSL.ViewModel.Validation
{
    public sealed class SliderFieldConverter: IFieldConverter<double>
    {
        /// <summary>
        /// Both bounds default to 0, which admits only 0 until they are set.
        /// </summary>
        public double MinValue { get; set; }
        public double MaxValue { get; set; }

        private readonly IDeviceCulture _formatCulture;

        public SliderFieldConverter(IDeviceInfoProvider deviceInfoProvider)
        {
            _formatCulture = deviceInfoProvider.FormatCulture;
        }

        public bool Validate(string inputText, out string validatedText)
        {
            var isValid = IsValid(inputText);
            
            if(isValid)
            {
                // With MinValue 2, the text "-" passes and comes back as "2".
                validatedText = ConvertToString(Convert(inputText));
            } else
            {
                validatedText = string.Empty;
            }

            return isValid;
        }

        public string ConvertToString(double value)
        {
            // A double is never null, so no empty-string case is needed here.
            return value.ToString(_formatCulture);
        }

        public string ConvertToString(object value)
        {
            return value == null ? string.Empty : System.Convert.ToDouble(value).ToString(_formatCulture);
        }

        object IFieldConverter.Convert(string inputText)
        {
            return Convert(inputText);
        }

        public bool IsValid(string inputText)
        {
            double temp;
            // The parse runs even for empty input. TryParse returns false on null, so nothing
            // throws before the checks that follow.
            var result = double.TryParse(inputText, System.Globalization.NumberStyles.Float, _formatCulture, out temp);
            // Empty input and "-" pass without a range check. Typed numbers must lie within
            // MinValue..MaxValue, both inclusive.
            return string.IsNullOrEmpty(inputText) || inputText.Equals("-") || result && temp >= MinValue && temp <= MaxValue;
        }

        public double Convert(string inputText)
        {
            if (string.IsNullOrEmpty(inputText) || inputText.Equals("-"))
            {
                // Empty input and "-" fall back to MinValue rather than null, because the type is
                // not nullable.
                return MinValue;
            }

            // NumberStyles.Float accepts exponents but not group separators, so "1e1" gives 10.
            return double.Parse(inputText, System.Globalization.NumberStyles.Float, _formatCulture);
        }
    }
}
