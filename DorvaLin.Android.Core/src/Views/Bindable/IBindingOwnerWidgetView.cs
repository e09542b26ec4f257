using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Bindable
{
    /// <summary>
    /// A widget view that owns its bindings: the widget view factory hands it its view model through SetBindings,
    /// and it gives its binding context its layout inflater.
    /// </summary>
    public interface IBindingOwnerWidgetView : IBindingOwnerWidgetViewBase, IBindingOwnerView, IMvxLayoutInflater
    {
    }
}
