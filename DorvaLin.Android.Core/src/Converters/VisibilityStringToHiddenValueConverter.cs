/*
 * Text-based visibility converter that hides empty text as Invisible, so the view keeps its layout
 * space while hidden.
 */
using Android.Views;
using Cirrious.CrossCore.Converters;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Android.Core.Converters
{
    public class VisibilityStringToHiddenValueConverter : VisibilityStringValueConverterBase
    {
        protected override ViewStates InvisibleState { get; } = ViewStates.Invisible;
    }
}
