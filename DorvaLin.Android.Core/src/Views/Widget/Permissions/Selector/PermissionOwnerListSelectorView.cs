/*
 * Shows a searchable list of permission owners and binds it to a
 * PermissionOwnerListSelectorViewModelBase. The constructor inflates the layout and finds the
 * list, search box and no-results label. SetBindings must run after that: it creates the binding
 * context, hands it to a fresh adapter and binds the search text, hint, clear button, message, row
 * taps and selection. The nested list keeps the selected item and checks its row by finding the
 * item's position in the adapter's ItemsSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Target;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.UserSelector;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Permissions.Selector
{
    [WidgetViewFor(typeof(PermissionOwnerListSelectorViewModelBase), FormState.Read, FormStyle.Content)]
    public class PermissionOwnerListSelectorView: BindingOwnerRelativeLayout, IBindingOwnerWidgetView, IScrollableWidgetView, IFillerView
    {
        /// <summary>
        /// All three come from the inflated layout by id; if an id is missing, the field is null
        /// and the matching binding in SetBindings fails.
        /// </summary>
        private readonly PermissionOwnerListSelectorListView _listView;
        private readonly SearchEditText _searchBox;
        private readonly TextView _noResultsLabel;

        public PermissionOwnerListSelectorView(Context context) : base(context)
        {
            // With this view as root, the layout's children are attached here, so the lookups
            // below search them.
            var inflatedView = View.Inflate(Context, Resource.Layout.Widget_PermissionOwnerListSelector, this);

            // Full width, height following content.
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

            _listView = inflatedView.FindViewById <PermissionOwnerListSelectorListView> (Resource.Id.listView);
            _searchBox = inflatedView.FindViewById <SearchEditText> (Resource.Id.searchBox);
            _noResultsLabel = inflatedView.FindViewById <TextView>(Resource.Id.searchNoResultsLabel);
        }

        public virtual void SetBindings(WidgetViewModel viewModel)
        {
            // The adapter needs this context, so it is created after the context is assigned.
            BindingContext = new MvxAndroidBindingContext(Context, (IMvxLayoutInflater) this, viewModel);

            // Each SetBindings call makes a new adapter, replacing any earlier one along with its
            // items.
            var userListAdapter = new UserSelectorListViewAdapter(Context, BindingContext);
            _listView.Adapter = userListAdapter;

            var bindingSet =
                this.CreateBindingSet<PermissionOwnerListSelectorView, PermissionOwnerListSelectorViewModelBase>();
            bindingSet.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility", null)
                .OneWay();
            // Items fill the adapter's ItemsSource, which the SelectedItem setter below searches
            // for the row to check.
            bindingSet.Bind(_listView)
                .For(l => l.ItemsSource)
                .To(vm => vm.Items);
            // Two-way so typing updates SearchTerm and clearing the term in the view model empties
            // the box.
            bindingSet.Bind(_searchBox.EditText)
                .For(t => t.Text)
                .To(vm => vm.SearchTerm)
                .TwoWay();
            bindingSet.Bind(_searchBox.EditText)
                .For(t => t.Hint)
                .To(vm => vm.SearchPlaceHolderText)
                .OneWay();
            // Clearing runs the view model command; any change it makes to SearchTerm reaches the
            // box through the two-way text binding.
            bindingSet.Bind(_searchBox.ClearSearchButton)
                .For("Click")
                .To(vm => vm.ClearSearchCommand);
            // The message text is bound here, while whether it shows depends on its own flag
            // below.
            bindingSet.Bind(_noResultsLabel)
                .For(l => l.Text)
                .To(vm => vm.SearchNoResultsMessage);
            // The message shows only while SearchNoResultsMessageVisible is true, mapped to a view
            // state.
            bindingSet.Bind(_noResultsLabel)
                .For(l => l.Visibility)
                .To(vm => vm.SearchNoResultsMessageVisible)
                .WithConversion("Visibility", null);


            // Row taps run ItemSelected; which row appears checked is driven separately through
            // SelectedItem.
            bindingSet.Bind(_listView)
                .For(l => l.ItemClickCommand)
                .To(vm => vm.ItemSelected);

            // Binding SelectedItem lets the view model's choice drive the list's checked row.
            bindingSet.Bind(_listView)
                .For(l => l.SelectedItem)
                .To(vm => vm.SelectedItem);

            // No binding affects the view until Apply runs.
            bindingSet.Apply();
        }
    }

    /// <summary>
    /// Java name registration lets layout XML create this list by its full name.
    /// </summary>
    [Register("dorvaLin.android.core.views.widget.permissions.selector.PermissionOwnerListSelectorListView")]
    public class PermissionOwnerListSelectorListView: BindableListView
    {
        public PermissionOwnerListSelectorListView(Context context) : base(context)
        {
        }

        /// <summary>
        /// The overloads taking attributes let the list be created from layout XML.
        /// </summary>
        public PermissionOwnerListSelectorListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PermissionOwnerListSelectorListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// Kept even when no row can be checked, so the getter returns whatever was last set.
        /// </summary>
        private PermissionSelectorItemViewModel _selectedItem;

        public PermissionSelectorItemViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;

                // A selection set before an adapter exists, or a null selection, is stored but
                // checks no row.
                if (Adapter == null || _selectedItem == null)
                {
                    return;
                }

                // Copies the items to use IndexOf; an item not in the source gives -1.
                var items = new List<object>(Adapter.ItemsSource.Cast<object>());
                var index = items.IndexOf(_selectedItem);

                // Only marks the found row; this code unchecks no other row. For example, an item
                // third in ItemsSource checks row 2.
                SetItemChecked(index, true);
            }
        }
    }
}
