/*
 * Appends the binding parameter to a string value for one-way display.
 */
using System;
using System.Globalization;

using Cirrious.CrossCore.Converters;

namespace DorvaLin.Android.Core.Converters
{
    public class StringSuffixValueConverter : IMvxValueConverter
    {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
            if (!(value is string val) || !(parameter is string paramStr))
            {
                // If either the value or the parameter is not a string, the value passes through
                // unchanged.
                return value;
            }

			// Example: value "10" with parameter "%" gives "10%".
			return val + paramStr;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
    }
}
