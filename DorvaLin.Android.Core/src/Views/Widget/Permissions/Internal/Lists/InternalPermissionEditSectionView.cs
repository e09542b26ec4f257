/*
 * An edit-mode section that shows a caption, a list of internal-permission items, and a "plus" row
 * for changing permissions. The constructor inflates the section layout into this view and keeps
 * references to the caption, list and plus row. SetBindings then binds them to an edit-section
 * view model. The plus row's text and icon are found inside it by the shared item ids, and its
 * click, visibility and accessibility text come from the view model.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Lists;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Permissions.Internal.Lists
{
    /// <summary>
    /// This registers the view for IInternalPermissionEditSectionViewModel when the form is in Edit
    /// state with the Default style.
    /// </summary>
    [WidgetViewFor(typeof(IInternalPermissionEditSectionViewModel), FormState.Edit, FormStyle.Default)]
    public class InternalPermissionEditSectionView :
        BindingOwnerLinearLayout,
        IBindingOwnerWidgetView
    {
        private readonly LinearLayout _plusItem;
        private readonly TextView _caption;
        private readonly InternalPermissionAdaptiveListView _listView;

        public InternalPermissionEditSectionView(Context context) : base(context)
        {
            LayoutParameters = new LinearLayout.LayoutParams(
                ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent);

            // Inflate with this as the root attaches the layout's content to the section, so the
            // FindViewById lookups below search this view's own children.
            var layout = Inflate(Context, Resource.Layout.Widget_Permissions_Internal_ListSection_Edit, this);
            _caption = layout.FindViewById<TextView>(Resource.Id.permissionsCaption);
            _listView = layout.FindViewById<InternalPermissionAdaptiveListView>(Resource.Id.permissionsListView);
            _plusItem = layout.FindViewById<LinearLayout>(Resource.Id.plusItem);
            // The plus row is made visible at construction. After SetBindings, its visibility
            // follows ChangePermissionsButtonVisible instead.
            _plusItem.Visibility = ViewStates.Visible;
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // Looks up the text and icon inside the plus row by the ids used for list item rows.
            var plusItemText = _plusItem.FindViewById<TextView>(Resource.Id.itemMainText);
            var plusItemIcon = _plusItem.FindViewById<ImageView>(Resource.Id.itemIcon);

            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var set = this.CreateBindingSet<InternalPermissionEditSectionView, IInternalPermissionEditSectionViewModel>();
            set.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility")
                .OneWay();
            // No mode is given for the Items binding, so it uses the binding framework's default
            // mode.
            set.Bind(_listView)
                .For(l => l.ItemsSource)
                .To(vm => vm.Items);
            // The caption text is set once through the "TranslationText" target. Its visibility
            // comes from the same Caption value through the "VisibilityString" converter.
            set.Bind(_caption)
                .For("TranslationText")
                .To(vm => vm.Caption)
                .OneTime();
            set.Bind(_caption)
                .For(c => c.Visibility)
                .To(vm => vm.Caption)
                .WithConversion("VisibilityString");
            set.Bind(plusItemText)
                .For("TranslationText")
                .To(vm => vm.ChangePermissionsButtonCaption)
                .OneTime();
            set.Bind(plusItemIcon)
                .For("DrawableName")
                .To(vm => vm.ChangePermissionsButtonIcon)
                .OneTime();
            // The plus row's click runs ChangePermissionsCommand. Its caption and icon are read
            // once.
            set.Bind(_plusItem)
                .For(nameof(_plusItem.Click))
                .To(vm => vm.ChangePermissionsCommand)
                .OneTime();
            set.Bind(_plusItem)
                .For(view => view.Visibility)
                .To(vm => vm.ChangePermissionsButtonVisible)
                .WithConversion("Visibility")
                .OneWay();
            // ContentDescription is derived from AccessibilityId by the "StringSuffix" converter
            // with the parameter "_add".
            set.Bind(_plusItem)
                .For(nameof(_plusItem.ContentDescription))
                .To(vm => vm.AccessibilityId)
                .WithConversion("StringSuffix", "_add")
                .OneWay();
            set.Apply();
        }
    }
}
