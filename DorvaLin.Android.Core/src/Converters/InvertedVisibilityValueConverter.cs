/*
 * Inverse boolean visibility: true hides the view as Gone, and false shows it.
 */
using System;
using System.Globalization;

using Cirrious.CrossCore.Converters;

using Android.Views;

namespace DorvaLin.Android.Core.Converters
{
    public class InvertedVisibilityValueConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing cast: a null or non-bool value throws.
            return (bool)value ? ViewStates.Gone : ViewStates.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Gone converts back to true; Invisible and Visible both give false.
            return (ViewStates)value == ViewStates.Gone;
        }
    }
}
