/*
 * Binds a distribution list view model onto the list, caption, message and action icon that the
 * base class exposes, and registers this view for that model in the read state with the default
 * style. SetBindings builds one binding set typed against the list model, declares each binding,
 * then applies them together.
 */
using Android.Content;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Core.DSL.ViewModel.Widget.Distribution;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Android.Core.Views.Widget.List
{
    [WidgetViewFor(typeof(DistributionListViewModel), FormState.Read, FormStyle.Default)]
    public sealed class DistributionListView : DistributionListViewBase
    {
        public DistributionListView(Context context) 
            : base(context)
        {
        }

        //----------//
        // Bindings //
        //----------//

        public override void SetBindings(WidgetViewModel viewModel)
        {
            // The binding context is replaced with one for this widget's model; the inherited one
            // wraps the parent page.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            var bindingSet = this.CreateBindingSet<DistributionListView, DistributionListViewModel>();
            bindingSet.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();

            // Items and ItemClick take no explicit mode, while the radial menu command goes
            // one-way to a custom property named by string.
            bindingSet.Bind(ListView).For(l => l.ItemsSource).To(vm => vm.Items);
            bindingSet.Bind(ListView).For(l => l.ItemClick).To(vm => vm.ItemSelected);
            bindingSet.Bind(ListView).For("RadialMenuOnList").To(vm => vm.OpenRadialMenuCommand).OneWay();

            bindingSet.Bind(CaptionView).For(textView => textView.Text).To(vm => vm.Caption);
            // The caption is shown or hidden by whether Caption holds text, using the same string
            // as its content.
            bindingSet.Bind(CaptionView).For(textView => textView.Visibility).To(vm => vm.Caption).WithConversion("VisibilityString");
            bindingSet.Bind(MessageView).For(view => view.Message).To(vm => vm.Message).OneWay();
            
            // These three bindings read through the nested ActionButton, so the icon's image,
            // click command and visibility all follow that object.
            bindingSet.Bind(ActionIconView).For("CrossImage").To(vm => vm.ActionButton.Icon).OneWay();
            bindingSet.Bind(ActionIconView).For("Click").To(vm => vm.ActionButton.Command).OneWay();
            bindingSet.Bind(ActionIconView).For(view => view.Visibility).To(vm => vm.ActionButton.Visible).WithConversion("Visibility").OneWay();
            // None of the bindings declared above take effect until Apply runs, so any new binding
            // must be added before this call.
            bindingSet.Apply();
        }
    }
}
