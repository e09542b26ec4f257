/*
 * Formats nullable int, long or decimal values, with optional integer or decimal format options.
 */
namespace DorvaLin.Core.Framework.Data.Formatting.Number
{
    public interface INumberFormatter
    {
        string Format(int? value, IntegerFormatOptions options = null);

        string Format(long? value, IntegerFormatOptions options = null);

        string Format(decimal? value, DecimalFormatOptions options = null);
    }
}
