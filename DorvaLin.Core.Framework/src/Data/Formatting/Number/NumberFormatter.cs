/*
 * Turns nullable int, long and decimal values into text in the device's format culture, and a null
 * value always gives an empty string. Both integer overloads hand a lambda to FormatWholeNumber,
 * which picks the format string and culture in one place. The decimal path builds a fixed pattern
 * from DecimalPlaces. When the places are unset or too large, it uses either a currency layout
 * without a symbol or an open pattern. The symbol-less currency format is built lazily and cached
 * per instance.
 */
using System;
using System.Globalization;

using DorvaLin.Core.Base.Interface.DeviceInfo;

namespace DorvaLin.Core.Framework.Data.Formatting.Number
{
    internal class NumberFormatter : INumberFormatter
    {
        /// <summary>
        /// Scales at or above this value are treated as unset and get the open decimal pattern.
        /// </summary>
        private const int MAXIMUM_SCALE_PRECISION = 255;

        private readonly IDeviceInfoProvider _deviceInfoProvider;

        /// <summary>
        /// Built on the first currency call and never reset, so a later change of FormatCulture
        /// does not reach currency output.
        /// </summary>
        private NumberFormatInfo _defaultCurrencyFormatInfo;

        public NumberFormatter(IDeviceInfoProvider deviceInfoProvider)
        {
            _deviceInfoProvider = deviceInfoProvider;
        }

        public string Format(int? value, IntegerFormatOptions options = null)
        {
            if (options == null)
            {
                options = IntegerFormatOptions.Default;
            }

            // The lambda lets one routine choose the format for both int and long. A null value
            // yields null, which FormatWholeNumber turns into an empty string.
            return FormatWholeNumber((format, provider) => value?.ToString(format, provider), options);
        }

        public string Format(long? value, IntegerFormatOptions options = null)
        {
            if (options == null)
            {
                options = IntegerFormatOptions.Default;
            }

            return FormatWholeNumber((format, provider) => value?.ToString(format, provider), options);
        }

        private string FormatWholeNumber(Func<string /*format*/, IFormatProvider /*culture provider*/, string> numberFormatFunc, IntegerFormatOptions options)
        {
            // N0 adds group separators and no decimals, e.g. 1234567 gives "1,234,567" in en-US,
            // while G gives "1234567".
            string format = options.UseThousandSeparators ? "N0" : "G";

            return numberFormatFunc(format, _deviceInfoProvider.FormatCulture) ?? string.Empty;
        }

        public string Format(decimal? value, DecimalFormatOptions options = null)
        {
            if (options == null)
            {
                options = DecimalFormatOptions.Default;
            }

            if (!value.HasValue)
            {
                return string.Empty;
            }

            if (options.DecimalPlaces == null || options.DecimalPlaces >= MAXIMUM_SCALE_PRECISION)
            {
                if (options.FormatAsCurrency)
                {
                    // Currency layout (sign placement, decimal count, separators) comes from the
                    // culture with an empty symbol. Trim removes spacing left where the symbol
                    // would sit.
                    return string.Format(GetDefaultCurrencyFormatInfo(), "{0:c}", value.Value).Trim();
                }
                // Group separators, at least one integer digit and only the fractional digits
                // present, e.g. 1234.50 gives "1,234.5" in en-US.
                return value.Value.ToString("#,0.#############", _deviceInfoProvider.FormatCulture);
            }

            // '0' forces a digit in every place and '#' drops trailing zeros: with 2 places, 1.5
            // gives "1.50" or "1.5".
            char digit = options.HideNonSignificantDecimalDigits ? '#' : '0';
            string digits = new string(digit, options.DecimalPlaces.Value);

            return value.Value.ToString("#,0." + digits, _deviceInfoProvider.FormatCulture);
        }
        
        private NumberFormatInfo GetDefaultCurrencyFormatInfo()
        {
            if (_defaultCurrencyFormatInfo == null)
            {
                _defaultCurrencyFormatInfo = (NumberFormatInfo)_deviceInfoProvider.FormatCulture.NumberFormat.Clone();
                _defaultCurrencyFormatInfo.CurrencySymbol = "";
            }

            return _defaultCurrencyFormatInfo;
        }
    }
}
