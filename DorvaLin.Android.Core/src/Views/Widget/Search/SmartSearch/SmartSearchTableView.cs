/*
 * Shows a smart search with an object-type filter picker above the result list. The constructor
 * inflates the layout and assigns the inherited SearchBox, ListView and MessageLabel. It also
 * keeps the picker and its image button and hides the start-search button. SetBindings creates the
 * binding context and gives the list an adapter built on that context. It then binds the list,
 * search text, message and filter. The message label and the list switch visibility from the same
 * MessageVisible value.
 */
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Android.Content;
using Android.Widget;
using Android.Graphics;
using Android.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.List;

namespace DorvaLin.Android.Core.Views.Widget.Search.SmartSearch
{
    [WidgetViewFor(typeof(SmartSearchTableViewModel), FormState.Read, FormStyle.Default)]
    public class SmartSearchTableView : SmartSearchViewBase
    {
        public SmartSearchTableView(Context context)
            : base(context)
        {
            var view = Inflate(Context, Resource.Layout.Widget_SmartSearchTable, this);
            SearchBox = view.FindViewById<SearchEditText>(Resource.Id.searchBox);
            ListView = view.FindViewById<ScrollableListView>(Resource.Id.listView);
            MessageLabel = view.FindViewById<TextView>(Resource.Id.messageLabel);

            // The start-search button is looked up inside the search box and hidden. Searches
            // still run through the "Search" binding on the box.
            var searchButton = SearchBox.FindViewById<ImageButton>(Resource.Id.startSearchButton);
            _objectTypePicker = view.FindViewById<RelativeLayout>(Resource.Id.objectTypePicker);
            _objectTypeImageButton = _objectTypePicker.FindViewById<ImageButton>(Resource.Id.searchFilterImageButton);

            searchButton.Visibility = ViewStates.Gone;
        }

        public override void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            // The adapter gets the same BindingContext, so item views bind within it. It is set
            // before the bindings are applied, so ItemsSource feeds this adapter.
            ListView.Adapter = new MassDataListViewAdapter(Context, BindingContext);

            var bindingSet = this.CreateBindingSet<SmartSearchTableView, SmartSearchTableViewModel>();

            // "ListScrollHandler" passes the view model's ScrollHandler to the list one-way.
            bindingSet.Bind<ScrollableListView>(ListView).For("ListScrollHandler").To(vm => vm.ScrollHandler).OneWay();
            bindingSet.Bind<ScrollableListView>(ListView).For(l => l.ItemsSource).To(vm => vm.Items);
            bindingSet.Bind<ScrollableListView>(ListView).For(l => l.ItemClickCommand).To(vm => vm.ItemSelectedCommand);
            bindingSet.Bind<ScrollableListView>(ListView).For("RadialMenuOnList").To(vm => vm.OpenRadialMenuCommand).OneWay();           

            // The text goes through the custom "ValidatedString" target instead of Text; no mode
            // is given, so the binding's default mode applies.
            bindingSet.Bind<EditText>(SearchBox.EditText).For("ValidatedString").To(vm => vm.SearchText);
            bindingSet.Bind<EditText>(SearchBox.EditText).For(t => t.Hint).To(vm => vm.SearchPlaceHolderText).OneWay();
            bindingSet.Bind<EditText>(SearchBox.EditText).For("ContentDescription").To(vm => vm.AccessibilityId).OneWay();
            bindingSet.Bind<SearchEditText>(SearchBox).For("Search").To(vm => vm.ExecuteSearchCommand);

            bindingSet.Bind<TextView>(MessageLabel).For(messageLabel => messageLabel.Text).To(vm => vm.Message).OneWay();
            bindingSet.Bind<TextView>(MessageLabel).For(messageLabel => messageLabel.Visibility).To(vm => vm.MessageVisible).WithConversion("Visibility");

            // The converter gives the reverse of the message label, so the list and the message
            // are never shown together.
            bindingSet.Bind<ScrollableListView>(ListView).For(l => l.Visibility).To(vm => vm.MessageVisible).WithConversion("InvertedVisibility");

            // The custom "CrossImage" target shows the icon of the currently selected filter.
            bindingSet.Bind<ImageButton>(_objectTypeImageButton).For("CrossImage").To(vm => vm.SelectedFilter.Icon);
            // OneTime means the command is read once at Apply. Both the picker and its image
            // button are bound, so a tap that the button itself takes still runs
            // FilterChangeCommand.
            bindingSet.Bind<RelativeLayout>(_objectTypePicker).For("Click").To(vm => vm.FilterChangeCommand).OneTime();
            bindingSet.Bind<ImageButton>(_objectTypeImageButton).For("Click").To(vm => vm.FilterChangeCommand).OneTime();

            bindingSet.Apply();
        }

        /// <summary>
        /// These are assigned only in the constructor and used only by SetBindings.
        /// </summary>
        private readonly ImageButton _objectTypeImageButton;
        private readonly RelativeLayout _objectTypePicker;
    }
}
