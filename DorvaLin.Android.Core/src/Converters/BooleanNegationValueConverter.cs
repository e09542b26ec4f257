/*
 * Negates booleans in both binding directions, so the same logic serves Convert and ConvertBack.
 */
using System;
using System.Globalization;


using Cirrious.CrossCore.Converters;

namespace DorvaLin.Android.Core.Converters
{
    public class BooleanNegationValueConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return NegateBoolean(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return NegateBoolean(value);
        }

        private object NegateBoolean(object value)
        {
            // Any value that is not a bool, null included, becomes true; true gives false and
            // false gives true.
            return !(value is bool b) || !b;
        }
    }
}
