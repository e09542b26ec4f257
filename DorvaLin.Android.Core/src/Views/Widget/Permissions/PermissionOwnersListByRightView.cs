/*
 * Builds an edit-state widget with a caption, a list of permission items and an add row. The
 * constructor inflates the layout and caches the three parts in readonly fields, so it must run
 * before SetBindings, which reads them. SetBindings makes the passed view model the binding source
 * and binds the parts through one typed set. The caption text and the add row's text, icon and
 * click are bound once. The widget and add row visibility and the row's content description use
 * one-way bindings.
 */
using DorvaLin.Android.Core.Views.Bindable;
using Android.Content;
using Android.Views;
using Android.Widget;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Android.Core.Views.Widget.Permissions
{
    /// <summary>
    /// Registered for edit state in smart forms for both the plain and the TortaVel view model, so
    /// the TortaVel model must expose every property bound in SetBindings below.
    /// </summary>
    [WidgetViewFor(typeof(PermissionOwnersListByRightViewModel), FormState.Edit, FormStyle.Default)]
    [WidgetViewFor(typeof(TortaVelPermissionOwnersListByRightViewModel), FormState.Edit, FormStyle.Default)]
    public class PermissionOwnersListByRightView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
    {
        private readonly TextView _caption;
        private readonly PermissionsEditAdaptiveListView _listView;
        private readonly LinearLayout _plusItem;

        public PermissionOwnersListByRightView(Context context) : base(context)
        {
            // The widget fills its parent's width and takes only the height its content needs.
            LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent); 
            // Passing this as the root attaches the inflated layout under this view, so the
            // lookups below search its children.
            var view = Inflate(Context, Resource.Layout.Widget_Permissions_PermissionOwnersListByRight, this);
            _caption = view.FindViewById<TextView>(Resource.Id.permissionsCaption);
            _listView = view.FindViewById<PermissionsEditAdaptiveListView>(Resource.Id.permissionsListView);
            _plusItem = view.FindViewById<LinearLayout>(Resource.Id.plusItem);
            // The add row starts visible; after binding, AddIsVisible decides its visibility.
            _plusItem.Visibility = ViewStates.Visible;
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // These ids are looked up inside the add row only, so they resolve to that row's text
            // and icon rather than to any other match in the layout.
            var textView = _plusItem.FindViewById<TextView>(Resource.Id.itemMainText);
            var imageView = _plusItem.FindViewById<ImageView>(Resource.Id.itemIcon);

            // Every path in the set below reads from this context's source, so it is assigned
            // before the set is created and applied.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            var set = this.CreateBindingSet<PermissionOwnersListByRightView, PermissionOwnersListByRightViewModel>();

            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
            set.Bind(_listView).For(l => l.ItemsSource).To(vm => vm.Items);
            set.Bind(_caption).For("TranslationText").To(vm => vm.Caption).OneTime();
            // The same Caption string also drives the caption's visibility through the
            // VisibilityString converter, with no explicit binding mode.
            set.Bind(_caption).For(c => c.Visibility).To(vm => vm.Caption).WithConversion("VisibilityString");
            set.Bind(textView).For("TranslationText").To(vm => vm.ChangePermissionsButtonCaption).OneTime();
            set.Bind(imageView).For("DrawableName").To(vm => vm.ChangePermissionsButtonIcon).OneTime();
            set.Bind(_plusItem).For("Click").To(vm => vm.ChangePermissionsCommand).OneTime();
            set.Bind(_plusItem).For(view => view.Visibility).To(vm => vm.AddIsVisible).WithConversion("Visibility").OneWay();
            // The content description comes from AccessibilityId through the StringSuffix
            // converter, with "_add" passed as the converter parameter.
            set.Bind(_plusItem).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_add").OneWay();

            // None of the bindings described above take effect until Apply runs.
            set.Apply();
        }
    }
}
