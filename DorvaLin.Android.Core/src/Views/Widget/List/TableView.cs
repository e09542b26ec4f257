/*
 * Wires a table widget's Android view to its TableViewModel. SetBindings looks up the list, search
 * box and message child views, creates a binding context over the view model, and gives the list a
 * paging adapter that shares that context. It then binds items, selection, radial menu, paging,
 * choice mode, visibility, search text, hint, commands and message. SearchFieldFocused is driven
 * one-way from the view model. It uses the search box found in SetBindings, so it must not become
 * true before SetBindings has run.
 */
using System.Linq.Expressions;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.List {
    /// <summary>
    /// Registers this Java class name so layout XML can refer to the view.
    /// </summary>
    [Register("dorvaLin.android.core.views.widget.list.TableView")]
    [WidgetViewFor(typeof(TableViewModel))]
    [InflateWidgetView]
    public sealed class TableView : BindingOwnerLinearLayout, IBindingOwnerWidgetView, IScrollableWidgetView, IFillerWidgetView {
        private MassDataListView _listView;
        private SearchEditText _searchBoxView;
        private ListMessageView _messageView;
        public static readonly int LayoutId = Resource.Layout.Widget_List_Table;
        private bool _searchFieldFocused;

        /// <summary>
        /// Acts only on a change, and only a change to true requests focus; setting false does not
        /// clear focus.
        /// </summary>
        public bool SearchFieldFocused {
            get => _searchFieldFocused;
            set {
                if (_searchFieldFocused == value) return;
                _searchFieldFocused = value;
                if (_searchFieldFocused) FocusSearchField();
            }
        }

        public TableView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void SetBindings(WidgetViewModel viewModel) {
            // The child views are looked up first because every binding below targets them.
            _listView = FindViewById<MassDataListView>(Resource.Id.list);
            _searchBoxView = FindViewById<SearchEditText>(Resource.Id.listSearchBox);
            _messageView = FindViewById<ListMessageView>(Resource.Id.listMessage);

            // The binding context is created before the adapter, which is constructed with it.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            _listView.Adapter = new PagingMassDataListViewAdapter(Context, BindingContext);

            var set = this.CreateBindingSet<TableView, TableViewModel>();

            set.Bind(_listView).For(view => view.ItemsSource).To(vm => vm.Items);
            set.Bind(_listView).For(view => view.ItemClickCommand).To(vm => vm.ItemSelected);
            set.Bind(_listView).For("RadialMenuOnList").To(vm => vm.OpenRadialMenuCommand).OneWay();
            set.Bind(_listView).For("PagingList").To(vm => vm.LoadNextPageCommand).OneWay();
            // A boolean is turned into a ChoiceMode through the converter registered as
            // "BooleanChoiceMode".
            set.Bind(_listView).For(view => view.ChoiceMode).To(vm => vm.KeepSelectionHighlighted).WithConversion("BooleanChoiceMode").OneWay();
            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
            // Two-way, so typing updates SearchTerm and changes to SearchTerm in the view model
            // update the text.
            set.Bind(_searchBoxView.EditText).For(t => t.Text).To(vm => vm.SearchField.SearchTerm).TwoWay();
            set.Bind(_searchBoxView.EditText).For(t => t.Hint).To(vm => vm.SearchField.SearchPlaceHolderText).OneWay();
            set.Bind(_searchBoxView).For("Search").To(vm => vm.SearchField.ExecuteSearchCommand);
            set.Bind(_searchBoxView.ClearSearchButton).For("Click").To(vm => vm.SearchField.ClearSearchCommand);
            set.Bind(_searchBoxView).For(view => view.Visibility).To(vm => vm.SearchFieldVisible).WithConversion("Visibility").OneWay();
            set.Bind(_messageView).For(view => view.Message).To(vm => vm.Message).OneWay();
            set.Bind(this).For(view => view.SearchFieldFocused).To(vm => vm.SearchFieldFocused).OneWay();
            
            // No binding takes effect until Apply runs.
            set.Apply();
        }

        private void FocusSearchField() {
            // A hidden search box gets no focus. The flag still stays true, so another true value
            // does nothing until a false value arrives first.
            if (_searchBoxView.Visibility == ViewStates.Visible) _searchBoxView.GetFocus();
        }
    }
}
