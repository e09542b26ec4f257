/*
 * Shows a read-only list of permission owners inside a frame. The constructor inflates the list
 * layout into this view and keeps its adaptive list, and SetBindings then ties the frame's
 * visibility, the list's items and its radial-menu action to a PermissionOwnersListViewModel.
 * SetBindings relies on the list found during construction, so it must run afterwards.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Widget.Permissions.Internal.Lists;
using DorvaLin.Core.DSL.Model.Form;
 using DorvaLin.Core.DSL.ViewModel.Widget.Internal.UserSelector;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Views.Bindable;

namespace DorvaLin.Android.Core.Views.Widget.Permissions
{
    [WidgetViewFor(typeof(PermissionOwnersListViewModel), FormState.Read, FormStyle.Content)]
    public sealed class PermissionOwnersListView : BindingOwnerFrameLayout, IBindingOwnerWidgetView
    {
        private readonly InternalPermissionAdaptiveListView _listView;

        public PermissionOwnersListView(Context context) : base(context)
        {
            // Passing this as the root attaches the inflated layout to this frame, and Android
            // then returns the root, so the lookup below searches the whole inflated tree.
            var inflatedView = View.Inflate(Context, Resource.Layout.Widget_Permissions_Internal_List, this);
            
            _listView = inflatedView.FindViewById<InternalPermissionAdaptiveListView>(Resource.Id.permissionsListView);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            
            // The context carries the widget view model as its data source, and every vm path in
            // the binding set below resolves against it.
            BindingContext = new MvxAndroidBindingContext(this.Context, (IMvxLayoutInflater) this, viewModel);

            var bindingSet = this.CreateBindingSet<PermissionOwnersListView, PermissionOwnersListViewModel>();

            bindingSet.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility", null)
                .OneWay();
            
            bindingSet.Bind(_listView)
                .For(view => view.ItemsSource)
                .To(vm => vm.Items);
            
            // This binding is by name, so the list must expose a bindable target called
            // RadialMenuOnList. OneWay pushes the command from the view model to the list and
            // never back.
            bindingSet.Bind(_listView)
                .For("RadialMenuOnList")
                .To(vm => vm.OpenRadialMenuCommand)
                .OneWay();
            
            bindingSet.Apply();
            
        }
    }
}
