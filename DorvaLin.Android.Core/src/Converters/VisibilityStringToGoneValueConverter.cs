/*
 * Text-based visibility converter that hides empty text as Gone, so the view gives up its layout
 * space.
 */
using Android.Views;
using Cirrious.CrossCore.Converters;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Android.Core.Converters
{
    public class VisibilityStringToGoneValueConverter : VisibilityStringValueConverterBase
    {
        protected override ViewStates InvisibleState { get; } = ViewStates.Gone;
    }
}
