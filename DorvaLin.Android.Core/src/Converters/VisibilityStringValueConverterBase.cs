/*
 * Shows a view when its bound text is non-empty and hides it with the state chosen by the
 * subclass; only one-way binding is supported.
 */
using System;
using System.Globalization;

using Android.Views;

using Cirrious.CrossCore.Converters;

using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Android.Core.Converters
{
    public abstract class VisibilityStringValueConverterBase : IMvxValueConverter
    {
		/// <summary>
		/// Returned for null or empty text; each subclass chooses Gone or Invisible.
		/// </summary>
		protected abstract ViewStates InvisibleState { get; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string str;

			if (value is TranslationProperty tp)
			{
				// A TranslationProperty is converted to its string first.
				str = tp;
			}
			else
			{
				// Null becomes hidden below; any other non-string type throws on this cast.
				str = (string)value;
			}

			return !string.IsNullOrEmpty(str) ? ViewStates.Visible : InvisibleState;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
    }
}
