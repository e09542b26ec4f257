/*
 * Wraps a cross-platform color in a new ColorDrawable for one-way bindings; converting back is not
 * implemented and throws.
 */
using System;
using System.Globalization;

using DorvaLin.Android.Core.Util;

using Cirrious.CrossCore.Converters;

using CrossColor = DorvaLin.Core.Base.Resource.Color;
using Android.Graphics.Drawables;

namespace DorvaLin.Android.Core.Converters
{
	public sealed class CrossColorToAndroidColorDrawableValueConverter : IMvxValueConverter
	{
		#region IMvxValueConverter implementation

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Direct cast: a value of another type throws; each conversion creates a new drawable.
			return new ColorDrawable( ((CrossColor)value).ToAndroidColor() );
		}

		public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException ();
		}

		#endregion
	}
}
