/*
 * Converts text typed into a field to a nullable int and back, with an optional ban on negative
 * values. Validate calls IsValid first and only then Convert and ConvertToString, so the int.Parse
 * in Convert only sees text that has already passed int.TryParse. Valid text comes back
 * reformatted in the device format culture, and invalid text comes back as an empty string.
 * AllowsNegativeValue is a settable flag that IsValid reads on each call. Empty input and a lone
 * "-" count as unfinished typing and give null.
 */
using System;
using DorvaLin.Core.Base.Interface.DeviceInfo;

namespace DorvaLin.Core.DSL.ViewModel.Validation
{
    public sealed class IntegerFieldConverter : IFieldConverter<int?>
    {
        /// <summary>
        /// Defaults to true, so negatives are accepted until a caller turns this off.
        /// </summary>
        public bool AllowsNegativeValue { get; set; } = true;

        private readonly IDeviceCulture _formatCulture;

        public IntegerFieldConverter(IDeviceInfoProvider deviceInfoProvider)
        {
            _formatCulture = deviceInfoProvider.FormatCulture;
        }

        public bool Validate(string inputText, out string validatedText)
        {
            var isValid = IsValid(inputText);

            if (isValid)
            {
                // The output is normalised through parsing: "007" passes and comes back as "7".
                validatedText = ConvertToString(Convert(inputText));
            }
            else
            {
                // Rejected input is replaced by an empty string rather than echoed back.
                validatedText = string.Empty;
            }

            return isValid;
        }

        public string ConvertToString(int? value)
        {
            return value == null ? string.Empty : value.Value.ToString(_formatCulture);
        }

        public string ConvertToString(object value)
        {
            // System.Convert.ToInt32 throws for values it cannot convert or that fall outside the
            // int range.
            return value == null ? string.Empty : System.Convert.ToInt32(value).ToString(_formatCulture);
        }

        object IFieldConverter.Convert(string inputText)
        {
            return Convert(inputText);
        }

        public bool IsValid(string inputText)
        {
            // A lone "-" is valid only while negatives are allowed. Convert still maps it to null.
            if (string.IsNullOrEmpty(inputText) || AllowsNegativeValue && inputText.Equals("-"))
            {
                return true;
            }

            // Parses with the current culture rather than _formatCulture. Values outside the int
            // range fail here.
            if (!int.TryParse(inputText, out int temp))
            {
                return false;
            }

            // With negatives disallowed, "-5" fails and "0" passes.
            return AllowsNegativeValue || !(temp < 0);
        }

        public int? Convert(string inputText)
        {
            if (string.IsNullOrEmpty(inputText) || inputText.Equals("-"))
            {
                return null;
            }

            // Empty input and "-" never reach here, and "-" becomes null even when negatives are
            // disallowed, because IsValid already turned it away.
            return int.Parse(inputText);
        }
    }
}
