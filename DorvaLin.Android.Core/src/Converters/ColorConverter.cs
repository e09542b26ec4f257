/*
 * Converts between the cross-platform color and the Android color in both directions for bindings.
 * A value of any other type, null included, becomes transparent in the target color type instead
 * of raising an error.
 */
using System;
using System.Globalization;

using DorvaLin.Android.Core.Util;

using Cirrious.CrossCore.Converters;

using AndroidColor = Android.Graphics.Color;
using CrossColor = DorvaLin.Core.Base.Resource.Color;


namespace DorvaLin.Android.Core.Converters
{
    public class ColorConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is CrossColor c)
            {
                return c.ToAndroidColor();
            }
            return AndroidColor.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is AndroidColor c)
            {
                // Channels are read from the Android color and passed as red, green, blue, then
                // alpha.
                return new CrossColor(c.R,c.G,c.B,c.A);
            }
            return CrossColor.Transparent;
        }

    }
}
