/*
 * Shows a captioned group of permission owners whose child widget views are supplied from outside.
 * The constructor inflates Widget_Permissions_PermissionOwnersEdit and keeps the caption and
 * container views. SetBindings binds the caption text and the widget's visibility, and SetChildren
 * places each child's platform view in the container. Subclasses can reach both SetBindings and
 * the caption field.
 */
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Permissions
{
    [WidgetViewFor(typeof(TortaVelPermissionOwnersViewModel))]
    public class TortaVelPermissionOwnersView
        : BindingOwnerRelativeLayout, IBindingOwnerWidgetView, IChildOwnerWidgetView
    {
        protected readonly TextView Caption;

        private readonly LinearLayout _container;

        public TortaVelPermissionOwnersView(Context context)
            : base(context, null, Resource.Attribute.TortaVelPermissionOwnersStyleAttribute)
        {
            View rootView = Inflate(Context, Resource.Layout.Widget_Permissions_PermissionOwnersEdit, this);
            Caption = rootView.FindViewById<TextView>(Resource.Id.permissionsCaption);
            _container = rootView.FindViewById<LinearLayout>(Resource.Id.permissionsContainer);
        }

        public virtual void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var set = this.CreateBindingSet<TortaVelPermissionOwnersView, TortaVelPermissionOwnersViewModel>();

            // OneTime reads the caption once when the set is applied, so later changes to Caption
            // in the view model are not shown.
            set.Bind(Caption).For("TranslationText").To(vm => vm.Caption).OneTime();

            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility", null).OneWay();

            set.Apply();
        }

        public void SetChildren(System.Collections.Generic.IEnumerable<ICrossWidgetView<View>> children)
        {
            // Children are appended in the order given, after any views already in the container.
            // An empty sequence adds nothing.
            foreach (View child in children.Select(child => child.PlatformView))
            {
                _container.AddView(child);
            }
        }
    }
}
