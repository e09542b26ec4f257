/*
 * Contact picker panel. The constructor inflates a layout holding a search box, a list, a
 * no-results label, a select-all row and a selected-count label, and keeps references to them.
 * SetBindings creates an Android binding context owned by this view, gives the list an adapter
 * built on that context, and binds the sub-views to the view model in one binding set.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.AddressImport;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal.AddressImport
{
    [WidgetViewFor( typeof( ContactsSelectorViewModel ), FormState.Read, DorvaLin.Core.Framework.Form.FormStyle.Default )]
    public class ContactsSelectorView
        : BindingOwnerRelativeLayout
        , IBindingOwnerWidgetView
    {
        private readonly ContactsSelectorListView _listView;
        private readonly SearchEditText _searchBox;
        private readonly TextView _noResultsLabel;
        private readonly TextView _allSelectedLabel;
        private readonly CheckBox _allSelectedCheckbox;
        private readonly LinearLayout _listContainer;
        private readonly LinearLayout _allSelectedContainer;
        private readonly TextView _numberOfSelectedContactsLabel;

        public ContactsSelectorView( Context context ) : base( context )
        {
            // Inflating with this view as root attaches the layout's views directly under it, so
            // the lookups below search within this view.
            View view = Inflate( Context, Resource.Layout.Widget_Internal_ContactSelectorList, this );

            LayoutParameters = new LayoutParams( ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent );

            _listView = view.FindViewById<ContactsSelectorListView>( Resource.Id.listView );
            _searchBox = view.FindViewById<SearchEditText>( Resource.Id.searchBox );
            _noResultsLabel = view.FindViewById<TextView>( Resource.Id.searchNoResultsLabel );
            _allSelectedLabel = view.FindViewById<TextView>( Resource.Id.allSelectedLabel );
            _allSelectedCheckbox = view.FindViewById<CheckBox>( Resource.Id.allSelectedCheckbox );
            _listContainer = view.FindViewById<LinearLayout>( Resource.Id.listContainer );
            _allSelectedContainer = view.FindViewById<LinearLayout>( Resource.Id.allSelectedContainer );
            _numberOfSelectedContactsLabel = view.FindViewById<TextView>( Resource.Id.numberOfSelectedContactsLabel );
        }

        public virtual void SetBindings( DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel )
        {
            // The Android binding context carries the Context and this view as owner, and the list
            // adapter is handed the same context for its items.
            var bindingContext = new Cirrious.MvvmCross.Binding.Droid.BindingContext.MvxAndroidBindingContext( Context, this, viewModel );
            BindingContext = bindingContext;

            _listView.Adapter = new ContactsSelectorListViewAdapter( Context, bindingContext );

            var bindingSet = this.CreateBindingSet<ContactsSelectorView, ContactsSelectorViewModel>();
            bindingSet.Bind( this ).For( view => view.Visibility ).To( vm => vm.Visibility ).WithConversion( "Visibility", null ).OneWay();

            bindingSet.Bind( _listView ).For( l => l.ItemsSource ).To( vm => vm.Items );

            // Text is two-way, so typing updates SearchTerm; the hint is bound the same way.
            bindingSet.Bind( _searchBox.EditText ).For( t => t.Text ).To( vm => vm.SearchTerm ).TwoWay();
            bindingSet.Bind( _searchBox.EditText ).For( t => t.Hint ).To( vm => vm.SearchPlaceholderText ).TwoWay();

            bindingSet.Bind( _noResultsLabel ).For( l => l.Text ).To( vm => vm.SearchNoResultsMessage );
            // One view model value, SearchNoResultsMessageVisible, switches both the no-results
            // label and the list container, each through its own converter.
            bindingSet.Bind( _noResultsLabel ).For( l => l.Visibility ).To( vm => vm.SearchNoResultsMessageVisible ).WithConversion( "Visibility", null );
            bindingSet.Bind( _listContainer ).For( l => l.Visibility ).To( vm => vm.SearchNoResultsMessageVisible ).WithConversion( "InvertedVisibility", null );

            bindingSet.Bind( _allSelectedLabel ).For( l => l.Text ).To( vm => vm.AllSelectedLabel );
            bindingSet.Bind( _allSelectedCheckbox ).For( l => l.Checked ).To( vm => vm.AllSelected );

            // Tapping a list item runs the toggle command for that item. A click anywhere on the
            // select-all row, not only on the checkbox, runs the toggle-all command.
            bindingSet.Bind( _listView ).For( l => l.ItemClickCommand ).To( vm => vm.ToggleItemSelectedCommand );
            bindingSet.Bind( _allSelectedContainer ).For( "Click" ).To( vm => vm.ToggleAllSelectedCommand );

            bindingSet.Bind( _numberOfSelectedContactsLabel ).For( l => l.Text ).To( vm => vm.NumberOfSelectedContactsLabel );

            bindingSet.Apply();
        }
    }
}
