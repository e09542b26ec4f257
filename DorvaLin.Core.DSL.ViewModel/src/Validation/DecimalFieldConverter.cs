/*
 * Validates and converts user-typed decimal text using the device format culture. Both '.' and the
 * culture's currency decimal separator are accepted as the decimal point. Empty text and a lone
 * "-" count as valid and convert to null. Validate returns the input reformatted by the same
 * culture when it parses.
 */
using System;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Interface.DeviceInfo;

namespace DorvaLin.Core.DSL.ViewModel.Validation
{
    public sealed class DecimalFieldConverter : IFieldConverter<decimal?>
    {
        private readonly IDeviceCulture _formatCulture;
        private readonly char _decimalSeparator;

        public DecimalFieldConverter(IDeviceInfoProvider deviceInfoProvider)
        {
            _formatCulture = deviceInfoProvider.FormatCulture;
            // Only the first character of the currency decimal separator is used.
            _decimalSeparator = _formatCulture.NumberFormat.CurrencyDecimalSeparator[0];
        }

        public bool Validate(string inputText, out string validatedText)
        {
            var isValid = IsValid(inputText);

            if (isValid)
            {
                // Parsing and formatting again normalises the text; e.g. with a ',' culture,
                // "1.50" becomes "1,50", because decimal keeps its scale.
                validatedText = ConvertToString(Convert(inputText));
            }
            else
            {
                validatedText = inputText;
            }

            return isValid;
        }

        public string ConvertToString(decimal? value)
        {
            return value == null ? string.Empty : value.Value.ToString(_formatCulture);
        }

        public string ConvertToString(object value)
        {
            return value == null ? string.Empty : System.Convert.ToDecimal(value).ToString(_formatCulture);
        }

        object IFieldConverter.Convert(string inputText)
        {
            return Convert(inputText);
        }

        public bool IsValid(string inputText)
        {
            // Replacing '.' first means a comma culture reads "1.5" as 1,5, while a '.' meant as a
            // group separator becomes a second decimal point and fails; NumberStyles.Float allows
            // a sign, an exponent and surrounding whitespace, but no group separators.
            inputText = inputText?.Replace('.', _decimalSeparator);
            return string.IsNullOrEmpty(inputText) || inputText.Equals("-") || decimal.TryParse(inputText, System.Globalization.NumberStyles.Float, _formatCulture, out _);
        }

        public decimal? Convert(string inputText)
        {
            if (string.IsNullOrEmpty(inputText) || inputText.Equals("-"))
            {
                return null;
            }

            // Throws FormatException for text that IsValid rejects, so callers check IsValid
            // first, as Validate does.
            return decimal.Parse(inputText?.Replace('.', _decimalSeparator), System.Globalization.NumberStyles.Float, _formatCulture);
        }
    }
}
