/*
 * Android widget that shows a permissions caption and a list of items, binding its child views one
 * way to an ExternalPermissionsViewModel through MvvmCross. SetBindings looks the children up by
 * id, so it needs the layout already inflated.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Permissions
{
    [Register("dorvaLin.android.core.views.widget.permissions.ExternalPermissionsView")]
    [InflateWidgetView]
    [WidgetViewFor(typeof(ExternalPermissionsViewModel))]
    public class ExternalPermissionsView : Bindable.BindingOwnerLinearLayout, Bindable.IBindingOwnerWidgetView, IMvxLayoutInflater
    {
        public static readonly int LayoutId = Resource.Layout.Widget_Permissions_ExternalPermissions;

        /// <summary>
        /// The context-and-attributes constructor is the one Android calls when it creates this
        /// view from layout XML.
        /// </summary>
        public ExternalPermissionsView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual void SetBindings(WidgetViewModel viewModel)
        {
            var text_caption = FindViewById<TextView>(Resource.Id.permissionsCaption);
            var listView = FindViewById<ExternalPermissionsAdaptiveListView>(Resource.Id.permissionsListView);

            // The binding context is replaced before the set is created, so every binding below
            // resolves against the view model passed in here.
            BindingContext = new MvxBindingContext(viewModel);
            var set = this.CreateBindingSet<ExternalPermissionsView, ExternalPermissionsViewModel>();
            set.Bind(text_caption)
                .For(view => view.Text)
                .To(vm => vm.Caption)
                .OneWay();
            set.Bind(listView)
                .For(view => view.ItemsSource)
                .To(vm => vm.Items)
                .OneWay();
            set.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility", null)
                .OneWay();
            // None of the three bindings takes effect until Apply runs.
            set.Apply();
        }
    }
}
