/*
 * An adapter item that owns a binding context and exposes its data context.
 */
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public interface IBindingOwnerAdapterItem : IBindingOwnerView, IMvxBindingContextOwner
	{
		object DataContext { get; set; }
    }
}
