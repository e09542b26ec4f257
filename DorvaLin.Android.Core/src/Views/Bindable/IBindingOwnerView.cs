using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Bindable
{
    /// <summary>
    /// A view that owns the binding context of its bindings, so that adapters can hand it the data context of its
    /// item.
    /// </summary>
    public interface IBindingOwnerView : IMvxBindingContextOwner
    {
    }
}
