/*
 * Immutable settings for formatting a decimal: an optional count of decimal places, whether
 * trailing zero digits are hidden, and whether currency layout is used. Default leaves all three
 * off.
 */
namespace DorvaLin.Core.Framework.Data.Formatting.Number
{
    public class DecimalFormatOptions
    {
        public static readonly DecimalFormatOptions Default = new DecimalFormatOptions(null, false, false);

        /// <summary>
        /// Null leaves the digit count open, and NumberFormatter then uses an open pattern that
        /// shows only the digits present.
        /// </summary>
        public int? DecimalPlaces { get; }
        public bool HideNonSignificantDecimalDigits { get; }
        public bool FormatAsCurrency { get; }

        public DecimalFormatOptions(int? decimalPlaces = null, bool hideNonSignificantDecimalDigits = false, bool formatAsCurrency = false)
        {
            HideNonSignificantDecimalDigits = hideNonSignificantDecimalDigits;
            DecimalPlaces = decimalPlaces;
            FormatAsCurrency = formatAsCurrency;
        }
    }
}
