/*
 * Binds the rows of a user selector list. Each row is inflated from the user selector item
 * template and shows an item's caption, description and icon through one-way bindings. Unlike the
 * permission selector adapter, it binds no checkbox, availability indicator or click command, so
 * the rows only display data.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;

namespace DorvaLin.Android.Core.Views.Widget.Permissions.Selector
{
    public class UserSelectorListViewAdapter : BindableAdapter
    {
        public UserSelectorListViewAdapter(Context context, IMvxBindingContext bindingContext)
            : base(context, bindingContext)
        {
            // Every row inflated by this adapter uses the user selector item template.
            ItemTemplateId = Resource.Layout.Widget_ListItem_UserSelector;
        }

        /// <summary>
        /// Applies a binding to an inflated data row
        /// </summary>
        /// <param name="position">Position of the inflated row</param>
        /// <param name="view">Inflated view of the data row</param>
        /// <param name="itemDataContext">View model of the inflated row</param>
        protected override void SetBindingsForItem(int position, View view, object itemDataContext)
        {
            ((IBindingOwnerView)view).BindingContext = new Cirrious.MvvmCross.Binding.Droid.BindingContext.MvxAndroidBindingContext(Context, null, itemDataContext);

            // The controls are found by id inside the inflated row, so the template must contain
            // these three ids.
            TextView mainLabel = view.FindViewById<TextView>(Resource.Id.itemMainText);
            TextView secondaryLabel = view.FindViewById<TextView>(Resource.Id.itemSecondaryText);
            ImageView icon = view.FindViewById<ImageView>(Resource.Id.itemIcon);

            // The cast throws if the template's root is not a BindingOwnerListViewItem. The
            // earlier IBindingOwnerView cast makes the same demand.
            BindingOwnerListViewItem cellListItem = (BindingOwnerListViewItem)view;

            var set = cellListItem.CreateBindingSet<BindingOwnerListViewItem, PermissionSelectorItemViewModel>();
            set.Bind(mainLabel).For(v => v.Text).To(item => item.Caption).OneWay();
            set.Bind(secondaryLabel).For(v => v.Text).To(item => item.Description).OneWay();
            // The description also drives the secondary label's visibility through the
            // "VisibilityString" converter.
            set.Bind(secondaryLabel).For(v => v.Visibility).To(item => item.Description).WithConversion("VisibilityString");
            set.Bind(icon).For("CrossImage").To(item => item.Icon).OneWay();
            // None of the row's bindings take effect until Apply runs.
            set.Apply();
        }
    }
}
