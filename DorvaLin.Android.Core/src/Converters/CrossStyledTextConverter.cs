/*
 * Converts cross-platform styled text to Android native styled text for one-way bindings;
 * ConvertBack throws.
 */
using System;
using System.Globalization;

using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Framework.Common.Drawing;

using Cirrious.CrossCore.Converters;

namespace DorvaLin.Android.Core.Converters
{
    public class CrossStyledTextConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is CrossStyledText t)
            {
                return t.ToNativeStyledText();
            }
            // Any value that is not styled text, null included, gives null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
