using Android.Content;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Android.Core.Views.Widget.List
{
    [WidgetViewFor(typeof(SearchListViewModel), FormState.Read, FormStyle.Default)]
    public class SearchListView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
    {
        private readonly TextView _caption;
        private readonly SearchEditText _searchBox;
        private readonly MassDataAdaptiveListView _listView;
        private readonly ListMessageView _messageView;
        private readonly global::Android.Views.View _spacer;

        public SearchListView(Context context) : base(context)
        {
            var view = Inflate(Context, Resource.Layout.Widget_List_SearchList, this);

            _caption = view.FindViewById<TextView>(Resource.Id.listCaption);
            // HINT this is not the "real" SearchEditControl but our custom control for the search
            _searchBox = view.FindViewById<SearchEditText>(Resource.Id.searchBox);
            _listView = view.FindViewById<MassDataAdaptiveListView>(Resource.Id.listView);
            _messageView = view.FindViewById<ListMessageView>(Resource.Id.listMessage);
            _spacer = view.FindViewById<global::Android.Views.View>(Resource.Id.spacer);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // HINT Due to the way things are initialized this is not our BindingContext object
            // But rather our parent's (OverlayPageView') BindingContext object, which wraps our own widget.
            // Since this is _correct_ behavior we have to do as well and set our own BindingContext
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            var bindingSet = this.CreateBindingSet<SearchListView, SearchListViewModel>();

            bindingSet.Bind(_listView).For(l => l.ItemsSource).To(vm => vm.Items);
            bindingSet.Bind(_listView).For(l => l.ItemClick).To(vm => vm.ItemSelected);
            bindingSet.Bind(_listView).For("RadialMenuOnList").To(vm => vm.OpenRadialMenuCommand).OneWay();
            // Selection stays highlighted only while the model asks for it; the converter turns
            // the flag into a list choice mode.
            bindingSet.Bind(_listView).For(l => l.ChoiceMode).To(vm => vm.KeepSelectionHighlighted).WithConversion("BooleanChoiceMode").OneWay();

            bindingSet.Bind(_caption).For(textView => textView.Text).To(vm => vm.Caption);
            bindingSet.Bind(_caption).For(textView => textView.Visibility).To(vm => vm.Caption).WithConversion("VisibilityString");

            // Two-way, so typing updates SearchTerm and clearing it in the model empties the box.
            bindingSet.Bind(_searchBox.EditText).For(t => t.Text).To(vm => vm.SearchTerm).TwoWay();
            bindingSet.Bind(_searchBox.EditText).For(t => t.Hint).To(vm => vm.SearchPlaceHolderText).OneWay();
            // Search runs through the custom search box's own "Search" event, not the text change.
            bindingSet.Bind(_searchBox).For("Search").To(vm => vm.ExecuteSearchCommand);
            bindingSet.Bind(_searchBox.ClearSearchButton).For("Click").To(vm => vm.ClearSearchCommand);

            // HINT "_value" and "_search" are needed because there are other UI elements with the same names
            bindingSet.Bind(_searchBox.EditText).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value");
            // Each accessibility id gets a distinct suffix so the text field and the search button
            // can be told apart from other elements sharing the base id.
            bindingSet.Bind(_searchBox.StartSearchButton).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_search");

            bindingSet.Bind(_messageView).For(view => view.Message).To(vm => vm.Message).OneWay();

            // The spacer follows whether search results are shown, taking the place of the hidden
            // result area.
            bindingSet.Bind(_spacer).For(v => v.Visibility).To(vm => vm.IsSearchResultVisible).WithConversion("Visibility");

            bindingSet.Apply();
        }
    }
}
