/*
 * Registers a view for ParticipantSelectorViewModel in read state and content style, whose one
 * binding maps the view model's Visibility onto this view's visibility through the "Visibility"
 * converter.
 */
using Android.Content;
using Android.Util;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Views.Bindable;


namespace DorvaLin.Android.Core.Views.Widget.Permissions.Selector
{
    /// <summary>
    /// Reuses the tabbed selector layout from the base class but binds only visibility.
    /// </summary>
    [WidgetViewFor(typeof(ParticipantSelectorViewModel), FormState.Read, FormStyle.Content)]
    public class ParticipantSelectorView : PermissionOwnerSelectorView
    {
        public ParticipantSelectorView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Replaces the base bindings entirely; the base SetBindings is not called.
        /// </summary>
        public override void SetBindings(WidgetViewModel viewModel)
        {
            // The explicit cast to IMvxLayoutInflater throws at runtime if this view does not
            // implement that interface.
            BindingContext = new MvxAndroidBindingContext(Context, (IMvxLayoutInflater) this, viewModel);
            var bindingSet = this.CreateBindingSet<ParticipantSelectorView, ParticipantSelectorViewModel>();
            // OneWay: visibility changes made on the view are never written back to the view
            // model.
            bindingSet.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility", null)
                .OneWay();
            // Until Apply runs, the view keeps whatever visibility it had.
            bindingSet.Apply();
        }
    }
}
