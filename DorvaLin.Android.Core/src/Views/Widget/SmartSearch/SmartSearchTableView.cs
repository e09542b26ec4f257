/*
 * Builds the read-state smart search table from one inflated layout: a search box, a paging list,
 * a message label and an object-type filter picker. The constructor finds these child views and
 * hides the search box's own start button. SetBindings must run after the constructor, because it
 * uses those fields to create the list adapter and to bind items, selection, paging, the search
 * text, the message and the filter icon and command to a SmartSearchTableViewModel.
 */
using Android.Content;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.List;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.SmartSearch;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.SmartSearch
{
	[WidgetViewFor(typeof(SmartSearchTableViewModel), FormState.Read)]
	public class SmartSearchTableView : SmartSearchViewBase
	{
		private readonly ImageButton _objectTypeImageButton;
		private readonly RelativeLayout _objectTypePicker;

		public SmartSearchTableView(Context context) : base(context)
		{
			var view = Inflate(Context, Resource.Layout.Widget_SmartSearchTable, this);
			
			SearchBox = view.FindViewById<SearchEditText>(Resource.Id.searchBox);
			ListView = view.FindViewById<SelectableMassDataListView>(Resource.Id.listView);
			MessageLabel = view.FindViewById<TextView>(Resource.Id.messageLabel);
			
			// The start button is looked up inside SearchBox, not the root view, because it is
			// part of the search box's own layout.
			var searchButton = SearchBox.FindViewById<ImageButton>(Resource.Id.startSearchButton);
			_objectTypePicker = view.FindViewById<RelativeLayout>(Resource.Id.objectTypePicker);
			_objectTypeImageButton = _objectTypePicker.FindViewById<ImageButton>(Resource.Id.searchFilterImageButton);
			
			// With the button gone, a search is started only through the box's bound "Search"
			// target further down.
			searchButton.Visibility = global::Android.Views.ViewStates.Gone;
		}

		public override void SetBindings(WidgetViewModel viewModel)
		{
			// The binding context has to exist before the adapter is built, because the adapter
			// receives it to bind each row.
			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
			ListView.Adapter = new PagingMassDataListViewAdapter(Context, BindingContext);

			var bindingSet = this.CreateBindingSet<SmartSearchTableView, SmartSearchTableViewModel>();

			bindingSet.Bind(ListView)
				.For(l => l.ItemsSource)
				.To(vm => vm.Items);
			
			bindingSet.Bind(ListView)
				.For(l => l.ItemClickCommand)
				.To(vm => vm.ItemSelectedCommand);

			bindingSet.Bind(ListView)
				.For("RadialMenuOnList")
				.To(vm => vm.OpenRadialMenuCommand)
				.OneWay();

			bindingSet.Bind(SearchBox.EditText)
				.For("ValidatedString")
				.To(vm => vm.SearchText);
			
			bindingSet.Bind(SearchBox.EditText)
				.For(t => t.Hint)
				.To(vm => vm.SearchPlaceHolderText)
				.OneWay();
			
			
			bindingSet.Bind(SearchBox.EditText)
				.For("ContentDescription")
				.To(vm => vm.AccessibilityId)
				.OneWay();

			bindingSet.Bind(SearchBox)
				.For("Search")
				.To(vm => vm.ExecuteSearchCommand);

			bindingSet.Bind(MessageLabel)
				.For(messageLabel => messageLabel.Text)
				.To(vm => vm.Message)
				.OneWay();

			// The Visibility converter turns the boolean MessageVisible into an Android view
			// visibility.
			bindingSet.Bind(MessageLabel)
				.For(messageLabel => messageLabel.Visibility)
				.To(vm => vm.MessageVisible)
				.WithConversion("Visibility");

			//Wegen ListScroll wird die SelectableMassDataListView auch ausgeblendet
			bindingSet.Bind(ListView)
				.For(l => l.Visibility)
				.To(vm => vm.MessageVisible)
				.WithConversion("Visibility")
				.WithConversion("BooleanNegation");

			bindingSet.Bind(ListView)
				.For("SelectedMassDataItem")
				.To(vm => vm.SelectedItem);

			bindingSet.Bind(ListView)
				.For("PagingList")
				.To(vm => vm.LoadNextPageCommand)
				.OneWay();

			// The button image follows SelectedFilter.Icon, so picking another filter changes the
			// image.
			bindingSet.Bind(_objectTypeImageButton)
				.For("CrossImage")
				.To(vm => vm.SelectedFilter.Icon);

			// The picker and its image button are both bound to FilterChangeCommand, so a tap on
			// either one starts a filter change.
			bindingSet.Bind(_objectTypePicker)
				.For("Click")
				.To(vm => vm.FilterChangeCommand)
				.OneTime();
			bindingSet.Bind(_objectTypeImageButton)
				.For("Click")
				.To(vm => vm.FilterChangeCommand)
				.OneTime();

			// Apply turns on every binding declared above; none of them is active before this
			// call.
			bindingSet.Apply();
		}
	}
}
