/*
 * Shows the smart search result list for SmartSearchViewModel and SmartSearchFieldListViewModel,
 * with no filter picker. The constructor inflates the layout and assigns the inherited SearchBox,
 * ListView and MessageLabel. SetBindings creates the context and adapter and binds the list,
 * search term, message and visibility. When the view is attached to a window, it moves focus to
 * the search box if the list has no items.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Widget.List;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.Framework.Common.View;

namespace DorvaLin.Android.Core.Views.Widget.Search.SmartSearch
{
    [WidgetViewFor(typeof(SmartSearchViewModel), FormState.Read, FormStyle.Default)]
    [WidgetViewFor(typeof(SmartSearchFieldListViewModel), FormState.Read, FormStyle.Default)]
    public class SmartSearchView : SmartSearchViewBase
    {
        public SmartSearchView(Context context)
            : base(context)
        {
            var view = Inflate(Context, Resource.Layout.Widget_SmartSearch, this);
            SearchBox = view.FindViewById<SearchEditText>(Resource.Id.searchBox);
            ListView = view.FindViewById<ScrollableListView>(Resource.Id.listView);
            MessageLabel = view.FindViewById<TextView>(Resource.Id.messageLabel);
        }

        public override void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            // The context must exist before the adapter below is created, because the adapter is
            // given this same context.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            ListView.Adapter = new MassDataListViewAdapter(Context, BindingContext);

            var bindingSet = this.CreateBindingSet<SmartSearchView, SmartSearchViewModel>();

            bindingSet.Bind<ScrollableListView>(ListView).For("ListScrollHandler").To(vm => vm.ScrollHandler).OneWay();
            bindingSet.Bind<ScrollableListView>(ListView).For(l => l.ItemsSource).To(vm => vm.Items);
            bindingSet.Bind<ScrollableListView>(ListView).For(l => l.ItemClickCommand).To(vm => vm.ItemSelectedCommand);
            bindingSet.Bind<ScrollableListView>(ListView).For("RadialMenuOnList").To(vm => vm.OpenRadialMenuCommand).OneWay();

            // Two-way, so the typed term reaches SearchTerm and changes made by the view model
            // show in the box.
            bindingSet.Bind<EditText>(SearchBox.EditText).For(f => f.Text).To(vm => vm.SearchTerm).TwoWay();
            bindingSet.Bind<EditText>(SearchBox.EditText).For(t => t.Hint).To(vm => vm.SearchPlaceHolderText).OneWay();
            bindingSet.Bind<EditText>(SearchBox.EditText).For("ContentDescription").To(vm => vm.AccessibilityId).OneWay();
            bindingSet.Bind<SearchEditText>(SearchBox).For("Search").To(vm => vm.ExecuteSearchCommand);

            bindingSet.Bind<TextView>(MessageLabel).For(messageLabel => messageLabel.Text).To(vm => vm.Message).OneWay();
            bindingSet.Bind<TextView>(MessageLabel).For(messageLabel => messageLabel.Visibility).To(vm => vm.MessageVisible).WithConversion("Visibility");

            // The "InvertedVisibility" converter gives the list the opposite of the message
            // label's visibility.
            bindingSet.Bind<ScrollableListView>(ListView).For(l => l.Visibility).To(vm => vm.MessageVisible).WithConversion("InvertedVisibility");

            bindingSet.Apply();
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Posting delays the check to a later turn of the UI message queue, after the current
            // attach work, so Count reflects the adapter at that time.
            Post(() =>
            {
                // If ListView is null, the ?. gives null, which is not equal to 0, so no focus is
                // requested. With 3 results already listed, the focus is also left alone.
                if(SearchBox != null && ListView?.Count == 0)
                {
                    SearchBox.RequestFocus();
                }
            });
        }
    }
}
