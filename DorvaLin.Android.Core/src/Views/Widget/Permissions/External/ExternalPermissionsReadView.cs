/*
 * Shows the read-only external permissions widget as a block that wraps an
 * ExternalPermissionsReadListView. The widget framework picks this view for
 * ExternalPermissionsReadViewModel and calls SetBindings with it. SetBindings binds the block's
 * visibility, disabled state, caption and style, and hands Items to the list. The list then binds
 * each row.
 */
using Android.Content;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.Permissions.External;
using DorvaLin.Core.DSL.ViewModel.Widget;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Permissions.External
{
    [WidgetViewFor(typeof(ExternalPermissionsReadViewModel))]
    public class ExternalPermissionsReadView : BlockView, IBindingOwnerWidgetView
    {
        private readonly ExternalPermissionsReadListView _listView;

        #region IBindingOwnerWidgetView implementation

        public IMvxBindingContext BindingContext { get; set; }

        public global::Android.Views.LayoutInflater LayoutInflater
        {
            get { return global::Android.Views.LayoutInflater.From(Context); }
        }

        #endregion

        public ExternalPermissionsReadView(Context context)
            : base(context)
        {
            // The `as` cast leaves _listView null if the layout's root element is not an
            // ExternalPermissionsReadListView, so that layout must keep this list as its root.
            _listView = LayoutInflater.Inflate(Resource.Layout.Widget_Permissions_External_Read, this, false) as ExternalPermissionsReadListView;
            SetContentView(_listView);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // The data context is set before the binding set is created, so the bindings resolve
            // against this view model.
            BindingContext = new MvxBindingContext();
            BindingContext.DataContext = viewModel;

            var set = this.CreateBindingSet<ExternalPermissionsReadView, ExternalPermissionsReadViewModel>();

            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility", null).OneWay();
            set.Bind(this).For(view => view.Disabled).To(vm => vm.Disabled).OneWay();
            set.Bind(this).For(view => view.Caption).To(vm => vm.Caption).OneWay();
            set.Bind(this).For(view => view.BlockStyle).To(vm => vm.BlockStyle).OneWay();
            // Items become the list's rows, and each one is bound in
            // ExternalPermissionsReadListView.CreateBindingsForItem.
            set.Bind(_listView).For(view => view.ItemsSource).To(vm => vm.Items).OneWay();

            set.Apply();
        }
    }
}
