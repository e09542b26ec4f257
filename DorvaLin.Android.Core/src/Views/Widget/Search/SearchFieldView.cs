/*
 * Shows a search box for a search field view model. The constructor inflates the search layout
 * into this linear layout and keeps its SearchEditText. SetBindings then wires that box's text,
 * hint, search action, clear button and accessibility descriptions to the view model, so it must
 * run after construction.
 */
using Android.Content;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Search;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Binding = Cirrious.MvvmCross.Binding.Binding;
using View = Android.Views.View;

namespace DorvaLin.Android.Core.Views.Widget.Search
{
    [WidgetViewFor(typeof(SearchFieldViewModel), FormState.Read, FormStyle.Default)]
    public sealed class SearchFieldView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
    {
        private readonly SearchEditText _searchBox;
        
        public SearchFieldView(Context context)
            : base(context)
        {
            var theView = View.Inflate(Context, Resource.Layout.Widget_Field_SearchField, this);
            _searchBox = theView.FindViewById<SearchEditText>(Resource.Id.searchBox);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // Assigned before the binding set is created so the view model becomes the source
            // every binding below reads from; the parameter is typed WidgetViewModel but the
            // expressions assume a SearchFieldViewModel.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            var set = this.CreateBindingSet<SearchFieldView, SearchFieldViewModel>();

            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
            
            // Two-way, so typing updates SearchTerm and a changed SearchTerm rewrites the box.
            set.Bind(_searchBox.EditText).For(t => t.Text).To(vm => vm.SearchTerm).TwoWay();
            set.Bind(_searchBox.EditText).For(t => t.Hint).To(vm => vm.SearchPlaceHolderText).OneWay();

            set.Bind(_searchBox).For("Search").To(vm => vm.ExecuteSearchCommand);
            set.Bind(_searchBox.ClearSearchButton).For("Click").To(vm => vm.ClearSearchCommand);
            
            // An AccessibilityId of "find" gives the text field "find_value" and, on the next
            // line, the start button "find_search", keeping the two descriptions distinct.
            set.Bind(_searchBox.EditText).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value").OneWay();
            set.Bind(_searchBox.StartSearchButton).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_search").OneWay();
            
            set.Apply();
        }
    }
}
