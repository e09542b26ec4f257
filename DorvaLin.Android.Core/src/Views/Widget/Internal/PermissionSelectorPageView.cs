/*
 * Shows a searchable permission list for a PermissionSelectorPageViewModel. The constructor
 * inflates the page layout and finds the list, the search box and the no-results label.
 * SetBindings must run before anything is displayed. It creates the page's binding context first,
 * then passes that context to a new list adapter, then binds the page's visibility, the list
 * items, the scroll handler, the search field and its buttons, and the no-results message.
 */
using Android.Content;
using Android.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
    /// <summary>
    /// This attribute maps PermissionSelectorPageViewModel to this view, so the widget framework
    /// builds this view for that view model.
    /// </summary>
    [WidgetViewFor(typeof(PermissionSelectorPageViewModel))]
    public sealed class PermissionSelectorPageView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView
    {
        // Controls

        private readonly PermissionSelectorListView _listView;
        private readonly SearchEditText _searchBox;
        private readonly TextView _noResultsLabel;


        // Lifecycle

        public PermissionSelectorPageView(Context context) : base(context)
        {
            // The layout is attached to this view, and the controls below are found inside it.
            var view = Inflate(Context, Resource.Layout.Widget_PermissionSelectorPage, this);
            // The page fills its parent's width and takes only the height its content needs.
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            SetBackgroundColor(Colors.AppBackground.ToAndroidColor());

            _listView = view.FindViewById<PermissionSelectorListView>(Resource.Id.listView);
            _searchBox = view.FindViewById<SearchEditText>(Resource.Id.searchBox);
            _noResultsLabel = view.FindViewById<TextView>(Resource.Id.searchNoResultsLabel);
        }


        // IBindingOwnerWidgetView

        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, inflator: this, dataContext: viewModel);

            // The adapter is given the context created just above, so BindingContext must be
            // assigned before this line.
            _listView.Adapter = new PermissionSelectorListViewAdapter(Context, BindingContext);

            var bindingSet = this.CreateBindingSet<PermissionSelectorPageView, PermissionSelectorPageViewModel>();
            bindingSet.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
            bindingSet.Bind(_listView).For(l => l.ItemsSource).To(vm => vm.Items);
            bindingSet.Bind(_listView).For("ListScrollHandler").To(vm => vm.ScrollHandler).OneWay();
            // The TwoWay binding makes typing update SearchTerm, and any change the view model
            // makes to SearchTerm appears in the box.
            bindingSet.Bind(_searchBox.EditText).For(t => t.Text).To(vm => vm.SearchTerm).TwoWay();
            bindingSet.Bind(_searchBox.EditText).For(t => t.Hint).To(vm => vm.SearchPlaceHolderText).OneWay();
            bindingSet.Bind(_searchBox.ClearSearchButton).For("Click").To(vm => vm.ClearSearchCommand);
            bindingSet.Bind(_searchBox.EditText).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_search_value");
            // Both controls take their content description from AccessibilityId through the
            // StringSuffix converter, each with its own suffix parameter, so their descriptions
            // differ.
            bindingSet.Bind(_searchBox.StartSearchButton).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_search_start");
            bindingSet.Bind(_noResultsLabel).For(l => l.Text).To(vm => vm.SearchNoResultsMessage);
            bindingSet.Bind(_noResultsLabel).For(l => l.Visibility).To(vm => vm.SearchNoResultsMessageVisible).WithConversion("Visibility");

            bindingSet.Apply();
        }
    }
}
