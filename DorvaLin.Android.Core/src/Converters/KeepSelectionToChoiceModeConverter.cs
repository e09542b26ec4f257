/*
 * Maps a keep-selection flag to a list choice mode and back: true gives Single, anything else
 * gives None.
 */
using System;
using System.Globalization;

using Android.Widget;

using Cirrious.CrossCore.Converters;

namespace DorvaLin.Android.Core.Converters
{
    public class KeepSelectionToChoiceModeConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as-cast turns a null or non-bool value into false instead of throwing.
            return (value as bool? ?? false) ? ChoiceMode.Single : ChoiceMode.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Single converts back to true; a Multiple or non-ChoiceMode value gives false.
            return (value as ChoiceMode? ?? ChoiceMode.None) == ChoiceMode.Single;
        }
    }
}
