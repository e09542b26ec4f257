/*
 * Contact-picker list for address import. ContactsSelectorListView passes item clicks on to the
 * base list only while the view is in the selected state. ContactsSelectorListViewAdapter binds
 * each row's caption, description and checkbox to a ContactsSelectorItemViewModel. The checkbox
 * binding is two-way, so ticking a row writes IsSelected back to that row's item view model.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.AddressImport;


namespace DorvaLin.Android.Core.Views.Widget.Internal.AddressImport
{
    [global::Android.Runtime.Register("dorvaLin.android.core.views.widget.internal.ContactsSelectorListView")]
    public class ContactsSelectorListView : BindableListView
    {
        public ContactsSelectorListView(Context context) : base(context)
        {
        }

        public ContactsSelectorListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ContactsSelectorListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context,
            attrs, defStyleAttr)
        {
        }

        protected override void OnListItemClick(IListViewBase listView, BindingOwnerListViewItem listViewItem)
        {
            // Selected is the Android view's selected state; while it is false, a tap on a row is
            // dropped here and never reaches the base click handling.
            if (!this.Selected)
            {
                return;
            }

            base.OnListItemClick(listView, listViewItem);
        }
    }

    public class ContactsSelectorListViewAdapter : BindableAdapter
    {
        public ContactsSelectorListViewAdapter(Context context, IMvxBindingContext bindingContext)
            : base(context, bindingContext)
        {
            this.ItemTemplateId = Resource.Layout.Widget_Internal_ContactsSelectorListItem;
        }

        /// <summary>
        /// Each call gives the row a new binding context that wraps itemDataContext and then builds
        /// the bindings. The casts require the item template to inflate a BindingOwnerListViewItem.
        /// </summary>
        protected override void SetBindingsForItem(int position, View view, object itemDataContext)
        {
            ((IBindingOwnerView)(object)view).BindingContext =
                new MvxAndroidBindingContext(this.Context, null, itemDataContext);

            var mainTextView = view.FindViewById<TextView>(Resource.Id.itemMainText);
            var secondaryTextView = view.FindViewById<TextView>(Resource.Id.itemSecondaryText);
            var checkBoxView = view.FindViewById<CheckBox>(Resource.Id.checkbox);
            var set = ((BindingOwnerListViewItem)view).CreateBindingSet<BindingOwnerListViewItem, ContactsSelectorItemViewModel>();
            set.Bind(mainTextView).For(v => v.Text).To(item => item.Caption).OneWay();
            set.Bind(secondaryTextView).For(v => v.Text).To(item => item.Description).OneWay();
            // The same Description string also drives the secondary line's visibility through the
            // VisibilityString converter.
            set.Bind(secondaryTextView).For(v => v.Visibility).To(item => item.Description)
                .WithConversion("VisibilityString");
            set.Bind(checkBoxView).For(v => v.Checked).To(item => item.IsSelected).TwoWay();
            set.Apply();
        }
    }
}
