/*
 * Shows product search results as a list with two kinds of rows, product rows and a show-more row.
 * Both overrides choose by the item's runtime type: one picks the row layout to inflate, the other
 * binds that row's labels to the item. The two must agree, because the bindings look up child
 * views that only the matching layout contains.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.Attributes;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Opportunity;

namespace DorvaLin.Android.Core.Views.Widget.Opportunity
{
	/// <summary>
	/// Register gives the class a Java name, so layouts can declare it, and the constructor taking
	/// attributes serves that inflation.
	/// </summary>
	[Register("dorvaLin.android.core.views.widget.opportunity.OpportunityPositionProductSearchListView")]
    public class OpportunityPositionProductSearchListView : AdaptiveListView<OpportunityPositionProductSearchItemViewModel>
    {
		public OpportunityPositionProductSearchListView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		/// <summary>
		/// Product items get the product row layout and show-more items the show-more layout; any
		/// other item type raises ArgumentException, so a new item type needs a branch here and in
		/// CreateBindingsForItem.
		/// </summary>
		protected override int GetItemTemplateIdForItem(OpportunityPositionProductSearchItemViewModel viewModel)
		{
            if (viewModel is OpportunityPositionProductSearchProductItemViewModel)
            {
                return Resource.Layout.Widget_Opportunity_OpportunityPositionProductSearchProductItem;
            }
            if (viewModel is OpportunityPositionProductSearchShowMoreItemViewModel)
            {
                return Resource.Layout.Widget_Opportunity_OpportunityPositionProductSearchShowMoreItem;
            }
            throw new ArgumentException ("Unsupported view model type");
		}

		/// <summary>
		/// Dispatches on the same type tests as the layout choice; an item of neither type gets no
		/// bindings here rather than an exception.
		/// </summary>
		protected override void CreateBindingsForItem(BindingOwnerListViewItem itemView, OpportunityPositionProductSearchItemViewModel itemViewModel)
		{
            var productItemViewModel = itemViewModel as OpportunityPositionProductSearchProductItemViewModel;
            if (productItemViewModel != null)
            {
                CreateBindingsForProductItem (itemView, productItemViewModel);
                return;
            }
            var showMoreItemViewModel = itemViewModel as OpportunityPositionProductSearchShowMoreItemViewModel;
            if (showMoreItemViewModel != null)
            {
                CreateBindingsForShowMoreItem (itemView, showMoreItemViewModel);
            }
        }

        /// <summary>
        /// Keyword, product number and price are bound one way, so the row shows model values but
        /// never writes back.
        /// </summary>
        void CreateBindingsForProductItem(BindingOwnerListViewItem itemView, OpportunityPositionProductSearchProductItemViewModel itemViewModel)
        {
            var keywordLabel = itemView.FindViewById<TextView>(Resource.Id.productKeyword);
            var productNumberLabel = itemView.FindViewById<TextView>(Resource.Id.productNumber);
            var productPriceLabel = itemView.FindViewById<TextView>(Resource.Id.productPrice);
            var set = itemView.CreateBindingSet<BindingOwnerListViewItem, OpportunityPositionProductSearchProductItemViewModel>();
            set.Bind(keywordLabel).For(v => v.Text).To(vm => vm.Keyword).OneWay();
            set.Bind(productNumberLabel).For(v => v.Text).To(vm => vm.ProductNumber).OneWay();
            set.Bind(productPriceLabel).For(v => v.Text).To(vm => vm.Price).OneWay();
            set.Apply();
        }

        /// <summary>
        /// Only the caption text is bound for the show-more row.
        /// </summary>
        void CreateBindingsForShowMoreItem(BindingOwnerListViewItem itemView, OpportunityPositionProductSearchShowMoreItemViewModel itemViewModel)
        {
            var captionLabel = itemView.FindViewById<TextView>(Resource.Id.showMoreCaption);
            var set = itemView.CreateBindingSet<BindingOwnerListViewItem, OpportunityPositionProductSearchShowMoreItemViewModel>();
            set.Bind(captionLabel).For(v => v.Text).To(vm => vm.Caption).OneWay();
            set.Apply();
        }
    }
}
