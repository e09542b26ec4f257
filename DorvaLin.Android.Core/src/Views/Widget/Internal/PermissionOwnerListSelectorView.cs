/*
 * Searchable list for choosing a permission owner, inflated from a layout and filling the parent's
 * width. SetBindings creates the binding context, installs an adapter built on it, and then ties
 * the list items, selection, search box, clear button and no-results label to the view model. The
 * list therefore stays empty until SetBindings runs.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.UserSelector;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
  [WidgetViewFor(typeof(PermissionOwnerListSelectorViewModelBase))]
  public class PermissionOwnerListSelectorView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView, IScrollableWidgetView
  {
    private readonly PermissionOwnerListSelectorListView _listView;
    private readonly SearchEditText _searchBox;
    private readonly TextView _noResultsLabel;

    public PermissionOwnerListSelectorView(Context context) : base(context)
    {
      var view = Inflate(Context, Resource.Layout.Widget_PermissionOwnerListSelector, this);

      LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.MatchParent , ViewGroup.LayoutParams.WrapContent);

      _listView = view.FindViewById<PermissionOwnerListSelectorListView>(Resource.Id.listView);
      _searchBox = view.FindViewById<SearchEditText>(Resource.Id.searchBox);
      _noResultsLabel = view.FindViewById<TextView>(Resource.Id.searchNoResultsLabel);
    }

    public virtual void SetBindings(WidgetViewModel viewModel)
    {
      BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
      // The adapter exists before Apply, so when the SelectedItem binding fires, the list view's
      // setter can look the item up instead of returning early.
      _listView.Adapter = new UserSelectorListViewAdapter(Context, BindingContext);

      var bindingSet = this.CreateBindingSet<PermissionOwnerListSelectorView, PermissionOwnerListSelectorViewModelBase>();
      bindingSet.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();

      bindingSet.Bind(_listView).For(l => l.ItemsSource).To(vm => vm.Items);

      // Two-way, so typing in the box updates SearchTerm, and a change to SearchTerm in the view
      // model rewrites the box.
      bindingSet.Bind(_searchBox.EditText).For(t => t.Text).To(vm => vm.SearchTerm).TwoWay();
      bindingSet.Bind(_searchBox.EditText).For(t => t.Hint).To(vm => vm.SearchPlaceHolderText).OneWay();
      bindingSet.Bind(_searchBox.ClearSearchButton).For("Click").To(vm => vm.ClearSearchCommand);

      bindingSet.Bind(_noResultsLabel).For((l => l.Text)).To((vm => vm.SearchNoResultsMessage));
      bindingSet.Bind(_noResultsLabel).For((l => l.Visibility)).To((vm => vm.SearchNoResultsMessageVisible))
        .WithConversion("Visibility");

      // Tapping a row runs ItemSelected, while the SelectedItem binding checks the row that
      // matches the view model's current selection.
      bindingSet.Bind(_listView).For(l => l.ItemClickCommand).To(vm => vm.ItemSelected);
      bindingSet.Bind(_listView).For(l => l.SelectedItem).To(vm => vm.SelectedItem);
      bindingSet.Apply();
    }
  }
}
