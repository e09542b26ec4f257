/*
 * Shows a searchable, scrollable list of selectable permission entries. PermissionSelectorPageView
 * inflates its layout and looks up the list, the search box and the no-results label. In
 * SetBindings it creates a binding context and attaches a PermissionSelectorListViewAdapter that
 * shares that context. It then binds the search text, hint, accessibility descriptions and
 * no-results message to the page view model. The adapter inflates one row template per item and
 * binds its caption, description, icon, availability state and a two-way selection checkbox to
 * that item's view model. TabDescriptor pairs a content view with a tab button and switches both
 * together.
 */
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Widget.Permissions.Selector
{
    /// <summary>
    /// Holds one tab: its content view, its button, and the page view model whose search is reset
    /// when the tab becomes active.
    /// </summary>
    internal class TabDescriptor
    {
        #region Fields

        private readonly View _view;
        private readonly PermissionSelectorPageViewModel _viewModel;

        #endregion

        #region Properties

        public Button Button { get; }

        #endregion

        public TabDescriptor(View view, Button button, PermissionSelectorPageViewModel viewModel)
        {
            _view = view;
            Button = button;
            _viewModel = viewModel;
        }

        #region Public Methods

        /// <summary>
        /// Highlights the button with the app background color, shows the content, and clears the
        /// search so a newly shown tab starts unfiltered.
        /// </summary>
        public void ActivateTab()
        {
            Button.SetBackgroundColor(DorvaLin.Core.Base.Resource.Colors.AppBackground.ToAndroidColor());
            _view.Visibility = ViewStates.Visible;
            _viewModel.ClearSearch();
        }

        /// <summary>
        /// Gone, unlike Invisible, frees the hidden content's layout space. The search text is left
        /// unchanged here.
        /// </summary>
        public void DeactivateTab()
        {
            Button.SetBackgroundResource(global::Android.Resource.Color.Transparent);
            _view.Visibility = ViewStates.Gone;
        }

        #endregion

        #region Protected Methods

        protected virtual void OnDetachedFromWindow()
        {
        }

        #endregion
    }

    /// <summary>
    /// Binds the rows of the permission selector list, each inflated from the permission selector
    /// item template.
    /// </summary>
    public class PermissionSelectorListViewAdapter : BindableAdapter
    {
        public PermissionSelectorListViewAdapter(global::Android.Content.Context context, IMvxBindingContext bindingContext)
            : base(context, bindingContext)
        {
            ItemTemplateId = Resource.Layout.Widget_ListItem_PermissionSelector;
        }

        /// <summary>
        /// Each row gets its own binding context over its item, with no owning view. Its child
        /// controls are then looked up by id and bound. Both casts require the template's root to
        /// be a BindingOwnerListViewItem, or they throw.
        /// </summary>
        protected override void SetBindingsForItem(int position, View view, object itemDataContext)
        {
            ((IBindingOwnerView)view).BindingContext = new Cirrious.MvvmCross.Binding.Droid.BindingContext.MvxAndroidBindingContext(Context, null, itemDataContext);

            TextView mainLabel = view.FindViewById<TextView>(Resource.Id.itemMainText);
            TextView secondaryLabel = view.FindViewById<TextView>(Resource.Id.itemSecondaryText);
            ImageView icon = view.FindViewById<ImageView>(Resource.Id.itemIcon);
            CheckBox selected = view.FindViewById<CheckBox>(Resource.Id.selected);
            PermissionFreeBusyStateIndicatorView availability = view.FindViewById<PermissionFreeBusyStateIndicatorView>(Resource.Id.AvailabilityIndicator);

            BindingOwnerListViewItem cellListItem = (BindingOwnerListViewItem)view;

            var set = cellListItem.CreateBindingSet<BindingOwnerListViewItem, PermissionSelectorItemViewModel>();
            set.Bind(availability).For(v => v.State).To(item => item.FreeBusyState).OneWay();
            set.Bind(mainLabel).For(v => v.Text).To(item => item.Caption).OneWay();
            set.Bind(secondaryLabel).For(v => v.Text).To(item => item.Description).OneWay();
            // The description also drives the secondary label's visibility through the
            // "VisibilityString" converter.
            set.Bind(secondaryLabel).For(v => v.Visibility).To(item => item.Description).WithConversion("VisibilityString");
            set.Bind(icon).For("CrossImage").To(item => item.Icon).OneWay();
            // Tapping anywhere on the row runs the item's switch-selection command.
            set.Bind(view).For("Click").To(item => item.SwitchSelectionCommand);
            // The binding is two-way, so ticking the box directly writes IsSelected back to the
            // item.
            set.Bind(selected).For(v => v.Checked).To(item => item.IsSelected).TwoWay();
            set.Bind(selected).For(v => v.Enabled).To(item => item.IsEnabled).OneWay();
            set.Apply();
        }
    }

    /// <summary>
    /// View for permission selector page
    /// </summary>
    [WidgetViewFor(typeof(PermissionSelectorPageViewModel))]
    public sealed class PermissionSelectorPageView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView
    {
        private readonly ScrollableListView _listView;
        private readonly SearchEditText _searchBox;
        private readonly TextView _noResultsLabel;

        public PermissionSelectorPageView(global::Android.Content.Context context)
            : base(context)
        {
            // Inflating with this view as the root attaches the layout to the page, so the lookups
            // below search inside it.
            View view = Inflate(Context, Resource.Layout.Widget_PermissionSelectorPage, this);
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            SetBackgroundColor(DorvaLin.Core.Base.Resource.Colors.AppBackground.ToAndroidColor());

            _listView = view.FindViewById<ScrollableListView>(Resource.Id.listView);
            _searchBox = view.FindViewById<SearchEditText>(Resource.Id.searchBox);
            _noResultsLabel = view.FindViewById<TextView>(Resource.Id.searchNoResultsLabel);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new Cirrious.MvvmCross.Binding.Droid.BindingContext.MvxAndroidBindingContext(Context, this, viewModel);
            // The adapter takes the page's binding context, so it must be created after that
            // context is assigned.
            _listView.Adapter = new PermissionSelectorListViewAdapter(Context, BindingContext);

            var set = this.CreateBindingSet<PermissionSelectorPageView, PermissionSelectorPageViewModel>();
            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
            set.Bind(_listView).For("ListScrollHandler").To(vm => vm.ScrollHandler).OneWay();
            // No mode is given here, so the binding library's default mode applies.
            set.Bind(_listView).For(l => l.ItemsSource).To(vm => vm.Items);
            // The binding is two-way, so typing updates SearchTerm, and any change the view model
            // makes to SearchTerm shows in the box.
            set.Bind(_searchBox.EditText).For(t => t.Text).To(vm => vm.SearchTerm).TwoWay();
            set.Bind(_searchBox.EditText).For(t => t.Hint).To(vm => vm.SearchPlaceHolderText).OneWay();
            set.Bind(_searchBox.ClearSearchButton).For("Click").To(vm => vm.ClearSearchCommand);
            // The two descriptions come from the same AccessibilityId. They are kept apart by
            // passing "_search_value" and "_search_start" as converter parameters.
            set.Bind(_searchBox.EditText).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_search_value");
            set.Bind(_searchBox.StartSearchButton).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_search_start");
            set.Bind(_noResultsLabel).For(l => l.Text).To(vm => vm.SearchNoResultsMessage);
            // The label shows or hides according to SearchNoResultsMessageVisible, independently
            // of the message text bound above.
            set.Bind(_noResultsLabel).For(l => l.Visibility).To(vm => vm.SearchNoResultsMessageVisible).WithConversion("Visibility");
            set.Apply();
        }
    }
}
