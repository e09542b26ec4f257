/*
 * Inflates the permissions "more rights" layout and keeps its message text view. SetBindings then
 * binds that text to the view model's Caption, the whole view's Visibility to the model's
 * Visibility through the "Visibility" converter, and a tap on the view to the model's Command. It
 * must run after construction, because the constructor is what finds the message view.
 */
namespace DorvaLin.Android.Core.Views.Widget.Permissions;

using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using global::Android.Content;
using global::Android.Views;
using global::Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;

[WidgetViewFor(typeof(MoreRightsViewModel))]
public class MoreRightsView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView
{
    private readonly TextView _message;

    public MoreRightsView(Context context) : base(context)
    {
        // Passing this as the root attaches the inflated children to this layout, so the message
        // lookup below searches that inflated tree.
        var view = Inflate(base.Context, Resource.Layout.Widget_Permissions_MoreRights, this);
        _message = view.FindViewById<TextView>(Resource.Id.message);
    }

    public void SetBindings(WidgetViewModel viewModel)
    {
        // The binding context needs the Android context and this view as owner so MvvmCross can
        // resolve the named targets "TranslationText" and "Click" against views.
        this.BindingContext = new MvxAndroidBindingContext(this.Context, this, viewModel);
        var bindingSet = this.CreateBindingSet<MoreRightsView, MoreRightsViewModel>();

#pragma warning disable MA0097 // A class that implements IComparable<T> or overrides Equals or the comparison operators should do so correctly
        bindingSet.Bind(this._message).For("TranslationText").To((MoreRightsViewModel vm) => vm.Caption).OneWay();
        // Visibility on the model is not an Android ViewStates value, so the registered
        // "Visibility" converter translates it.
        bindingSet.Bind(this).For(view => view.Visibility).To((MoreRightsViewModel vm) => vm.Visibility).WithConversion("Visibility").OneWay();
        bindingSet.Bind(this).For("Click").To((MoreRightsViewModel vm) => vm.Command).OneWay();
#pragma warning restore MA0097 // A class that implements IComparable<T> or overrides Equals or the comparison operators should do so correctly
        bindingSet.Apply();
    }
}
