/*
 * Turns bound text into a bool that is true only when the text is non-empty; ConvertBack is not
 * supported.
 */
using System;
using System.Globalization;

using Cirrious.CrossCore.Converters;

using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Android.Core.Converters
{
    public class StringToBoolValueConverter : IMvxValueConverter
    {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string str;

			if (value is TranslationProperty tp)
			{
				// A TranslationProperty is converted to its string before the check.
				str = tp;
			}
			else 
			{
				// Null gives false below; any other non-string type throws on this cast.
				str = (string)value;
			}

			return !string.IsNullOrEmpty(str);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
    }
}
