/*
 * Presents a list of opportunity or receipt positions with a caption, an optional total, an
 * optional action icon and an inline product search. The constructor inflates the layout into this
 * view and keeps its fixed parts. SetBindings, called later with the view model, looks up the
 * search-related children and ties every part to the model through one binding set. Most bindings
 * run one way from the model; only the search term runs both ways, so typing updates the model and
 * model changes rewrite the text field.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.Attributes;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using System;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Widget.Opportunity;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Views.Custom;

namespace DorvaLin.Android.Core.Views.Widget.Opportunity
{
    /// <summary>
    /// One view class serves both listed view model types.
    /// </summary>
    [WidgetViewFor(typeof(OpportunityPositionListViewModel))]
    [WidgetViewFor(typeof(ReceiptPositionListViewModel))]
    public class OpportunityPositionListView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
    {
        readonly TextView _caption;
        readonly OpportunityPositionAdaptiveListView _listView;
        readonly TextView _sumText;
        readonly TextView _sumAmount;
        readonly View _productSearchContainer;
        readonly ImageView _actionIcon;
        ProductSearchBox _productSearchBox;

        public OpportunityPositionListView(Context context)
              : base(context, null, Resource.Attribute.FieldGroupStyleAttribute)
        {
            // Passing this as the parent attaches the layout's children here, so the lookups below
            // find them.
            var root = Inflate (context, Resource.Layout.Widget_List_OpportunityPositionsList, this);
            _caption = root.FindViewById<TextView>(Resource.Id.opportunityPositionsListCaption);
            _sumText = root.FindViewById<TextView>(Resource.Id.opportunityPositionsListSumTitel);
            _sumAmount = root.FindViewById<TextView>(Resource.Id.opportunityPositionsListSumAmount);
            _listView = root.FindViewById<OpportunityPositionAdaptiveListView>(Resource.Id.opportunityPositionsListView);
            _productSearchContainer = root.FindViewById<View>(Resource.Id.opportunityPositionProductSearch);
            _actionIcon = root.FindViewById<ImageView>(Resource.Id.actionIcon);
            _productSearchBox = root.FindViewById<ProductSearchBox>(Resource.Id.opportunityPositionProductSearchBox);

            // The sum title is set once from the localized strings; only its visibility is bound
            // later.
            _sumText.Text = Strings.OpportunityPositionListSum;
        }

        /// <summary>
        /// A new binding context wraps the given model before any binding is made, so every binding
        /// in the set below resolves against that model.
        /// </summary>
        public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            // These children are used only for bindings, so they are looked up here rather than
            // kept as fields.
            var productSearchEditText = FindViewById<EditText>(Resource.Id.opportunityPositionProductSearchEditText);
            var productSearchProgressBar = FindViewById<ProgressBar>(Resource.Id.opportunityPositionProductSearchProgressBar);
            var productSearchList = FindViewById<OpportunityPositionProductSearchListView>(Resource.Id.opportunityPositionProductSearchList);
            var productSearchListBottomBorder = FindViewById<View>(Resource.Id.opportunityPositionProductSearchListBottomBorder);
            var listBottomBorder = FindViewById<View>(Resource.Id.opportunityPositionsListBottomBorder);
            var listNoPositions = FindViewById<LocalizedTextView> (Resource.Id.opportunityPositionListNoPositions);

            // we need this reference for the automatic 'clear search on position added' behavior
            _listView.ProductSearchEditView = productSearchEditText;

            var set = this.CreateBindingSet<OpportunityPositionListView, OpportunityPositionListViewModel>();
            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
            // The sum title, the amount and the list's bottom border all follow SumVisible, so
            // they appear and disappear together.
            set.Bind(_sumText).For(view => view.Visibility).To(vm => vm.SumVisible).WithConversion("Visibility").OneWay();
            set.Bind(_sumAmount).For(view => view.Visibility).To(vm => vm.SumVisible).WithConversion("Visibility").OneWay();
            set.Bind(listNoPositions).For(view => view.Visibility).To(vm => vm.NoPositionLabelVisible).WithConversion("Visibility").OneWay();
            set.Bind(listBottomBorder).For(view => view.Visibility).To(vm => vm.SumVisible).WithConversion("Visibility").OneWay();

            set.Bind(_caption).For(textView => textView.Text).To(vm => vm.Caption);
            set.Bind(_sumAmount).For(textView => textView.Text).To(vm => vm.TotalAmountText);
            // The caption's visibility is derived from the caption text itself through the
            // VisibilityString converter.
            set.Bind(_caption).For(textView => textView.Visibility).To(vm => vm.Caption).WithConversion("VisibilityString");
            set.Bind(_listView).For(listView => listView.ItemsSource).To(vm => vm.Items);
            // A tap on a position runs PositionSelectedCommand, and PositionsSelectable switches
            // the list's Enabled state.
            set.Bind(_listView).For(listView => listView.ItemClick).To(vm => vm.PositionSelectedCommand);
            set.Bind(_listView).For(listView => listView.Enabled).To(vm => vm.PositionsSelectable);
            // CrossImage and Click are bound by target name rather than by a property expression.
            set.Bind(_actionIcon).For("CrossImage").To(vm => vm.ActionIcon).OneWay();
            set.Bind(_actionIcon).For("Click").To(vm => vm.ActionCommand).OneWay();
            set.Bind(_actionIcon).For(view => view.Visibility).To(vm => vm.HasAction).WithConversion("Visibility").OneWay();

            // product search
            set.Bind(_productSearchContainer).For(view => view.Visibility).To(vm => vm.ProductSearchVisible).WithConversion("Visibility").OneWay();
            // Two-way: typing updates ProductSearchTerm, and a change in the model rewrites the
            // text field.
            set.Bind(productSearchEditText).For(view => view.Text).To(vm => vm.ProductSearchTerm).TwoWay();
            set.Bind(productSearchEditText).For(view => view.Hint).To(vm => vm.ProductSearchPlaceholderText).OneWay();
            set.Bind(productSearchProgressBar).For(view => view.Visibility).To(vm => vm.ProductSearchInProgress).WithConversion("Visibility").OneWay();
            set.Bind(productSearchList).For(view => view.ItemsSource).To(vm => vm.ProductSearchResults);
            set.Bind(productSearchList).For(view => view.ItemClick).To(vm => vm.ProductSelectedCommand);
            // The results list and its bottom border share ProductSearchResultsVisible.
            set.Bind(productSearchList).For(view => view.Visibility).To(vm => vm.ProductSearchResultsVisible).WithConversion("Visibility").OneWay();
            set.Bind(productSearchListBottomBorder).For(view => view.Visibility).To(vm => vm.ProductSearchResultsVisible).WithConversion("Visibility").OneWay();
            // The search box runs this command after emptying its text field.
            set.Bind(_productSearchBox).For(view => view.ClearSearchCommand).To(vm => vm.ClearProductSearchCommand).OneWay();

            // None of the bindings above take effect until Apply runs.
            set.Apply();
        }
    }
}
