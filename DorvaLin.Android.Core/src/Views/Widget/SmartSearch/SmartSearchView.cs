/*
 * Search widget view with a search box, a selectable paged list and a message label, bound to the
 * smart search view model. The constructor fills the base class fields from the inflated layout.
 * SetBindings creates the binding context and the paging adapter and then wires text, commands,
 * selection and paging. When attached to a window, the view focuses the search box and shows the
 * keyboard if the list is empty. The message label and the list are bound to the same flag in
 * opposite directions, so one shows while the other is hidden.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.List;
using DorvaLin.Core.DSL.ViewModel.Widget.SmartSearch;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.SmartSearch {
	[WidgetViewFor(typeof (SmartSearchViewModel))]
	public class SmartSearchView : SmartSearchViewBase {
		public SmartSearchView(Context context) : base(context) {
			var inflatedView = Inflate(Context, Resource.Layout.Widget_SmartSearch, this);
			SearchBox = inflatedView.FindViewById<SearchEditText>(Resource.Id.searchBox);
			ListView = inflatedView.FindViewById<SelectableMassDataListView>(Resource.Id.listView);
			MessageLabel = inflatedView.FindViewById<TextView>(Resource.Id.messageLabel);
		}

		public override void SetBindings(WidgetViewModel viewModel) {
			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
			// The adapter takes BindingContext, so it must be created after the context is
			// replaced on the line above.
			ListView.Adapter = new PagingMassDataListViewAdapter(Context, BindingContext);

			var bindingSet = this.CreateBindingSet<SmartSearchView, SmartSearchViewModel>();

			bindingSet.Bind(ListView).For(l => l.ItemsSource).To(vm => vm.Items);
			bindingSet.Bind(ListView).For(l => l.ItemClickCommand).To(vm => vm.ItemSelectedCommand);
			bindingSet.Bind(ListView).For("RadialMenuOnList").To(vm => vm.OpenRadialMenuCommand).OneWay();
			
			// TwoWay, so typing updates SearchTerm and changes to SearchTerm rewrite the box.
			bindingSet.Bind(SearchBox.EditText).For(f => f.Text).To(vm => vm.SearchTerm).TwoWay();
			bindingSet.Bind(SearchBox.EditText).For(t => t.Hint).To(vm => vm.SearchPlaceHolderText).OneWay();
			bindingSet.Bind(SearchBox.EditText).For("ContentDescription").To(vm => vm.AccessibilityId).OneWay();
			// Search is a custom target on the search box that runs ExecuteSearchCommand.
			bindingSet.Bind(SearchBox).For("Search").To(vm => vm.ExecuteSearchCommand);

			bindingSet.Bind(MessageLabel).For(messageLabel => messageLabel.Text).To(vm => vm.Message).OneWay();
			bindingSet.Bind(MessageLabel).For(messageLabel => messageLabel.Visibility)
				.To(vm => vm.MessageVisible).WithConversion("Visibility");

			bindingSet.Bind(ListView).For(l => l.Visibility).To(vm => vm.MessageVisible).WithConversion("Visibility")
				.WithConversion("BooleanNegation");
			
			bindingSet.Bind(ListView).For("SelectedMassDataItem").To(vm => vm.SelectedItem);
			// PagingList ties the list to LoadNextPageCommand as a one-way custom target.
			bindingSet.Bind(ListView).For("PagingList").To(vm => vm.LoadNextPageCommand).OneWay();

			bindingSet.Apply();
		}

		/// <summary>
		/// Both helpers read ListView.Count at attach time; if items are already present, focus and
		/// keyboard are left as they are.
		/// </summary>
		protected override void OnAttachedToWindow() {
			base.OnAttachedToWindow();
			RequestFocusIfNecessary();
			ShowSoftwareKeyboardIfNecessary();
		}

		private void ShowSoftwareKeyboardIfNecessary() {
			if (ListView.Count == 0) {
				// XActivityContext is the hosting activity cast in the base constructor.
				XActivityContext.ShowKeyboard();
			}
		}
		private void RequestFocusIfNecessary() {
			if (ListView.Count == 0) {
				SearchBox.GetFocus();
			}
		}
	}
}
