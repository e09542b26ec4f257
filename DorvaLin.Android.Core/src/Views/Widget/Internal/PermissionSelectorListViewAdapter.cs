/*
 * Binds each permission row to its item view model. The row shows an availability indicator, a
 * caption, an optional description and an icon. It also has a checkbox whose checked and enabled
 * states follow the item, and clicking the whole row runs the item's selection command.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Widget.Permissions;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
    public class PermissionSelectorListViewAdapter : BindableAdapter<PermissionSelectorItemViewModel>
    {
        // Constructor

        public PermissionSelectorListViewAdapter(Context context, IMvxBindingContext bindingContext) : base(context, bindingContext)
        {
            // The row layout must supply every id looked up in SetBindingsForItem, including the
            // PermissionAvailabilityStateIndicatorView.
            ItemTemplateId = Resource.Layout.Widget_ListItem_PermissionSelector;
        }


        // BaseAdapter

        protected override void SetBindingsForItem(int position, View view, PermissionSelectorItemViewModel itemDataContext)
        {
            // DataContext

            var itemView = (IBindingOwnerView) view;
            // The context passed in is the adapter's Android context, and the data context is this
            // row's item, so every path below resolves against the item.
            itemView.BindingContext = new MvxAndroidBindingContext(Context, dataContext: itemDataContext);


            // Binding

            var captionTextView = view.FindViewById<TextView>(Resource.Id.itemMainText);
            var descriptionTextView = view.FindViewById<TextView>(Resource.Id.itemSecondaryText);
            var iconImageView = view.FindViewById<ImageView>(Resource.Id.itemIcon);
            var selectionCheckBox = view.FindViewById<CheckBox>(Resource.Id.selected);
            var availabilityStateIndicatorView = view.FindViewById<PermissionAvailabilityStateIndicatorView>(Resource.Id.AvailabilityIndicator);

            // The view is cast both to IBindingOwnerView above and to BindingOwnerListViewItem
            // here, so the row's root element has to satisfy both.
            var bindingSet = ((BindingOwnerListViewItem) view).CreateBindingSet<BindingOwnerListViewItem, PermissionSelectorItemViewModel>();
            bindingSet.Bind(availabilityStateIndicatorView).For(v => v.State).To(item => item.PermissionAvailabilityState).OneWay();
            bindingSet.Bind(captionTextView).For(v => v.Text).To(item => item.Caption).OneWay();
            bindingSet.Bind(descriptionTextView).For(v => v.Text).To(item => item.Description).OneWay();
            // Description drives both the text and, through the VisibilityString converter,
            // whether the secondary line is shown.
            bindingSet.Bind(descriptionTextView).For(v => v.Visibility).To(item => item.Description).WithConversion("VisibilityString");
            bindingSet.Bind(iconImageView).For("CrossImage").To(item => item.Icon).OneWay();
            // A row click goes through SwitchSelectionCommand, while the checkbox binding below
            // writes IsSelected back directly, so selection can change by either path.
            bindingSet.Bind(view).For("Click").To(item => item.SwitchSelectionCommand);
            bindingSet.Bind(selectionCheckBox).For(v => v.Checked).To(item => item.IsSelected).TwoWay();
            // IsEnabled governs only the checkbox; the row click binding above does not depend on
            // it.
            bindingSet.Bind(selectionCheckBox).For(v => v.Enabled).To(item => item.IsEnabled).OneWay();
            bindingSet.Apply();
        }
    }
}
