/*
 * Fills list rows for selector items. Every row is inflated from one template. Each row gets its
 * own binding context whose data source is the row's item. The icon, name, content description and
 * icon background colour are then bound to that item, and the icon area is shown only when the
 * item has an icon.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
    public class SelectorItemAdapter : BindableAdapter
    {
        public SelectorItemAdapter(Context context, IMvxBindingContext bindingContext) : base(context, bindingContext)
        {
            // Every row uses this template.
            ItemTemplateId = Resource.Layout.Widget_ListItem_InAppDefinition;
        }

        protected override void SetBindingsForItem(int position, View view, object item)
        {
            // The cast requires the template's root to be a BindingOwnerListViewItem. Any other
            // root throws InvalidCastException.
            BindingOwnerListViewItem newView = (BindingOwnerListViewItem)view;
            // A fresh context per call points a recycled row at its new item, replacing the old
            // one.
            newView.BindingContext = new MvxBindingContext(item);

            ImageView icon = view.FindViewById<ImageView>(Resource.Id.Icon);
            TextView name = view.FindViewById<TextView>(Resource.Id.Name);
            View iconBackground = view.FindViewById<View>(Resource.Id.IconBackground);
            View spacer = view.FindViewById<View>(Resource.Id.SpaceBetweenIconAndName);

            var itemToCheck = item as ISelectorItem;
            // Rows are recycled, so visibility is set either way for every item. A non-ISelectorItem
            // item also takes the Gone branch.
            if (itemToCheck?.Icon == null)
            {
                spacer.Visibility = ViewStates.Gone;
                iconBackground.Visibility = ViewStates.Gone;
            }
            else
            {
                spacer.Visibility = ViewStates.Visible;
                iconBackground.Visibility = ViewStates.Visible;
            }

            var set = newView.CreateBindingSet<BindingOwnerListViewItem, ISelectorItem>();
            set.Bind(icon).For("CrossImage").To(vm => vm.Icon).OneWay();
            set.Bind(name).For(label => label.Text).To(vm => vm.Name).OneWay();
            // The item's Id is exposed as the name label's content description.
            set.Bind(name).For("ContentDescription").To(vm => vm.Id).OneWay();
            // Color goes through the "Color" converter and is set as the icon background.
            set.Bind(iconBackground).For(v => v.Background).To(vm => vm.Color).WithConversion("Color").OneWay();
            set.Apply();
        }
    }
}
