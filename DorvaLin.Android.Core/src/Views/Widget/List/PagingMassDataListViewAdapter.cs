/*
 * Drives a list whose rows are either data objects or a page-loading indicator, picking a layout
 * and bindings by each item's runtime type. GetItemViewType is the one place that decides.
 * GetTemplateForView and SetBindingsForItem both call it, so a row's layout and its bindings
 * always agree. Data rows fall through to the base adapter's bindings. Indicator rows get a fresh
 * binding context on the item and bind only their caption text.
 */
using Android.Content;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;

namespace DorvaLin.Android.Core.Views.Widget.List
{
    public class PagingMassDataListViewAdapter : MassDataListViewAdapter
    {
        private const int ITEMTYPE_DATAOBJECT = 0;
        private const int ITEMTYPE_LOADINGINDICATOR = 1;

        public PagingMassDataListViewAdapter(Context context, IMvxBindingContext bindingContext)
            : base(context, bindingContext)
        {
            // No single template id is set here, because each row's layout comes from
            // GetTemplateForView.
            ItemTemplateId = null;
        }

        //-----------------//
        // MassDataAdapter //
        //-----------------//

        public override int ViewTypeCount
        {
            // This must equal the number of distinct values GetItemViewType returns. Android
            // expects those values to lie in 0 to count minus 1, which here means 0 and 1.
            get { return 2; }
        }

        public override int GetItemViewType(int position)
        {
            // Any item that is not a PageLoadingIndicatorItemViewModel counts as a data row, null
            // included. For example, an indicator item at position 20 yields 1, and an ordinary
            // item yields 0.
            var item = GetRawItem(position);
            if (item is PageLoadingIndicatorItemViewModel)
            {
                return ITEMTYPE_LOADINGINDICATOR;
            }
            return ITEMTYPE_DATAOBJECT;
        }

        protected override int GetTemplateForView(int position, MassDataListItemViewModel itemDataContext)
        {
            var itemType = GetItemViewType(position);
            if (itemType == ITEMTYPE_LOADINGINDICATOR)
            {
                return Resource.Layout.Widget_ListItem_PageLoadingIndicator;
            }
            return Resource.Layout.Widget_ListItem_TwoRows;
        }

        protected override void SetBindingsForItem(int position, global::Android.Views.View view, MassDataListItemViewModel dataObjectViewModel)
        {
            var itemType = GetItemViewType(position);
            if (itemType == ITEMTYPE_LOADINGINDICATOR)
            {
                SetBindingsForPageLoadingIndicator(view, dataObjectViewModel);
            }
            else
            {
                base.SetBindingsForItem(position, view, dataObjectViewModel);
            }
        }

        /// <summary>
        /// Both casts require the indicator layout's root view to be a BindingOwnerListViewItem.
        /// The binding context's data context is the indicator item itself.
        /// </summary>
        private void SetBindingsForPageLoadingIndicator(global::Android.Views.View view, MassDataListItemViewModel dataObjectViewModel)
        {
            ((IBindingOwnerView)view).BindingContext = new MvxAndroidBindingContext(Context, null, dataObjectViewModel);

            var captionView = view.FindViewById<global::Android.Widget.TextView>(Resource.Id.pageLoadingText);
            // The set is typed to PageLoadingIndicatorItemViewModel. This is valid because the
            // method runs only after GetItemViewType found that type.
            var bindingSet = ((BindingOwnerListViewItem)view).CreateBindingSet<BindingOwnerListViewItem, PageLoadingIndicatorItemViewModel>();
            bindingSet.Bind(captionView).For(v => v.Text).To(d => d.Caption).OneWay();

            bindingSet.Apply();
        }
    }
}
