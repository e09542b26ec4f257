/*
 * Shows a view only while its bound image is present and valid; ConvertBack is not supported.
 */
using System;
using System.Globalization;

using Cirrious.CrossCore.Converters;

using Android.Views;

using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Android.Core.Converters
{
    public class ImageToVisibilityValueConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var image = value as ICrossImage;
            // Null, a non-image value, or an image whose Valid is false all give Gone, so the view
            // gives up its layout space.
            return image?.Valid == true ? ViewStates.Visible : ViewStates.Gone;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
    }
}
