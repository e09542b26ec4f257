/*
 * Lists product items, rendering each row from the product item layout with its keyword, product
 * number and price. The Register attribute gives the class a fixed Java name, and the constructor
 * takes layout attributes, so an XML layout can declare it directly. The base class calls
 * CreateBindingsForItem for each row.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Core.DSL.ViewModel.Widget.Opportunity;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;

namespace DorvaLin.Android.Core.Views.Widget.Opportunity
{
    [global::Android.Runtime.Register("dorvaLin.android.core.views.widget.opportunity.ProductSearchListView")]
    public class ProductSearchListView : AdaptiveListView<ProductItemViewModel>
    {
        /// <summary>
        /// This is the default row layout. Because the property is settable, another layout can
        /// replace it, as long as it still has the three ids looked up below.
        /// </summary>
        public override int ItemTemplateId { get; set;  } = Resource.Layout.Widget_ListItem_OpportunityPositionProductItem;

        public ProductSearchListView(Context context, IAttributeSet attrs) 
            : base(context, attrs)
        {
        }

        protected override void CreateBindingsForItem(BindingOwnerListViewItem view, ProductItemViewModel viewModel)
        {
            var productKeywordView = view.FindViewById<TextView>(Resource.Id.productKeyword);
            var productNumberView = view.FindViewById<TextView>(Resource.Id.productNumber);
            var productPriceView = view.FindViewById<TextView>(Resource.Id.productPrice);

            // The set is created on the row view, so the bindings run against that row's binding
            // context and its ProductItemViewModel.
            var bindingSet = view.CreateBindingSet<BindingOwnerListViewItem, ProductItemViewModel>();
            bindingSet.Bind(productKeywordView).For(v => v.Text).To(vm => vm.Keyword).OneWay();
            bindingSet.Bind(productNumberView).For(v => v.Text).To(vm => vm.ProductNumber).OneWay();
            bindingSet.Bind(productPriceView).For(v => v.Text).To(vm => vm.Price).OneWay();
            bindingSet.Apply();
        }
    }
}
