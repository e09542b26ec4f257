/*
 * Maps a bool to Visible or Gone for bindings, and maps visibility back to a bool.
 */
using System;
using System.Globalization;

using Cirrious.CrossCore.Converters;

using Android.Views;

namespace DorvaLin.Android.Core.Converters
{
    public class VisibilityValueConverter : IMvxValueConverter
    {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Unboxing cast: a null or non-bool value throws.
			return (bool)value ? ViewStates.Visible : ViewStates.Gone;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only Visible converts back to true, so Invisible also gives false.
			return (ViewStates)value == ViewStates.Visible;
		}
    }
}
