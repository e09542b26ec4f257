/*
 * Search box view that inflates its layout into itself and binds a custom SearchEditText to a
 * search view model. The text is two-way with SearchTerm, while the box's search action and its
 * clear button run view model commands. Accessibility descriptions for the text and the start
 * button are derived from the model's AccessibilityId.
 */
using Android.Content;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Converters;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.SearchField;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Android.Views;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
    [WidgetViewFor(typeof(SearchFieldViewModel))]
    public sealed class SearchFieldView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
    {
        #region Fields

        private readonly SearchEditText _searchBox;

        #endregion

        #region Constructor
        public SearchFieldView(Context context) : base(context)
        {
            // Inflating with this view as root attaches the layout to it and returns the root, so
            // the search box is looked up inside this view.
            var contentView = View.Inflate(Context, Resource.Layout.Widget_Field_SearchField, this);

            _searchBox = contentView.FindViewById<SearchEditText>(Resource.Id.searchBox);
        }
        #endregion

        public void SetBindings(WidgetViewModel viewModel)
        {
            // The context must be set before CreateBindingSet, and Apply at the end activates all
            // the bindings at once.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var set = this.CreateBindingSet<SearchFieldView, SearchFieldViewModel>();
      
            set.Bind(this)
               .For(view => view.Visibility)
               .To(vm => vm.Visibility)
               .WithConversion<VisibilityConverter>()
               .OneWay();

            // Two-way binding: typing updates SearchTerm, and model changes replace the text.
            set.Bind(_searchBox.EditText)
               .For(t => t.Text)
               .To(vm => vm.SearchTerm)
               .TwoWay();

            set.Bind(_searchBox.EditText)
               .For(t => t.Hint)
               .To(vm => vm.SearchPlaceHolderText)
               .OneWay();

            // Search is a custom binding target on SearchEditText that runs ExecuteSearchCommand.
            set.Bind(_searchBox)
               .For("Search")
               .To(vm => vm.ExecuteSearchCommand);

            set.Bind(_searchBox.ClearSearchButton)
               .For("Click")
               .To(vm => vm.ClearSearchCommand);

            // The edit text and the start-search button share AccessibilityId and are separated by
            // the _value and _search converter parameters.
            set.Bind(_searchBox.EditText)
             .For("ContentDescription")
             .To(vm => vm.AccessibilityId)
             .WithConversion<StringSuffixConverter>("_value")
             .OneWay();

            set.Bind(_searchBox.StartSearchButton)
              .For("ContentDescription")
              .To(vm => vm.AccessibilityId)
              .WithConversion<StringSuffixConverter>("_search")
              .OneWay();

            set.Apply();
        }
    }
}
