/*
 * Binds rows of a user selector list to permission selector item view models. It shows only a
 * caption, an optional description and an icon. Unlike the permission adapter it binds no
 * checkbox, click or availability indicator, so these rows are display-only as far as this code
 * goes.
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
    public class UserSelectorListViewAdapter : BindableAdapter<PermissionSelectorItemViewModel>
    {
        // Constructor

        public UserSelectorListViewAdapter(Context context, IMvxBindingContext bindingContext) : base(context, bindingContext)
        {
            // The row layout must contain the three ids looked up in SetBindingsForItem.
            ItemTemplateId = Resource.Layout.Widget_ListItem_UserSelector;
        }


        // BaseAdapter

        protected override void SetBindingsForItem(int position, View view, PermissionSelectorItemViewModel itemDataContext)
        {
            // DataContext

            var itemView = (IBindingOwnerView) view;
            // Each row gets an Android binding context whose data context is its own item.
            itemView.BindingContext = new MvxAndroidBindingContext(Context, dataContext: itemDataContext);


            // Binding

            var captionTextView = view.FindViewById<TextView>(Resource.Id.itemMainText);
            var descriptionTextView = view.FindViewById<TextView>(Resource.Id.itemSecondaryText);
            var iconImageView = view.FindViewById<ImageView>(Resource.Id.itemIcon);

            // The row root must be a BindingOwnerListViewItem as well as an IBindingOwnerView, or
            // a cast throws.
            var bindingSet = ((BindingOwnerListViewItem) view).CreateBindingSet<BindingOwnerListViewItem, PermissionSelectorItemViewModel>();
            bindingSet.Bind(captionTextView).For(v => v.Text).To(item => item.Caption).OneWay();
            bindingSet.Bind(descriptionTextView).For(v => v.Text).To(item => item.Description).OneWay();
            // The VisibilityString converter turns the Description text into the secondary line's
            // visibility.
            bindingSet.Bind(descriptionTextView).For(v => v.Visibility).To(item => item.Description).WithConversion("VisibilityString");
            bindingSet.Bind(iconImageView).For("CrossImage").To(item => item.Icon).OneWay();
            bindingSet.Apply();
        }
    }
}
