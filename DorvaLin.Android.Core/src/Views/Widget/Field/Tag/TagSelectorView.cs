/*
 * Provides a searchable, checkable list of tags bound to a TagSelectorViewModel. SetBindings must
 * run after the layout has been inflated, because it looks up the list and search box by id. The
 * list takes its items and click command from the view model. The search box sends its typed text
 * to SearchTerm and receives it back through a separate one-way target. Checked states arrive as a
 * bool array through Selections and are applied by list position. Typing a single space in the
 * search box is blocked.
 */
namespace DorvaLin.Android.Core.Views.Widget.Field.Tag
{
    using global::Android.Content;
    using global::Android.Runtime;
    using global::Android.Text;
    using global::Android.Util;
    using global::Android.Widget;

    using DorvaLin.Core.DSL.Model.Form;
    using DorvaLin.Core.DSL.ViewModel.Widget.Field;
    using DorvaLin.Core.Framework.Form;
    using DorvaLin.Core.Framework.Widget.View;

    using Cirrious.MvvmCross.Binding.BindingContext;
    using Cirrious.MvvmCross.Binding.Droid.BindingContext;

    using Java.Lang;

    using DorvaLin.Android.Core.Views.Bindable;
    using DorvaLin.Android.Core.Views.Custom;
    using DorvaLin.Core.DSL.ViewModel.Validation;
    using DorvaLin.Core.Framework.Widget;

    [WidgetViewFor(typeof(TagSelectorViewModel), FormState.Read, FormStyle.Default)]
    [InflateWidgetView]
    [Register("dorvaLin.android.core.views.widget.field.tag.TagSelectorView")]
    public class TagSelectorView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
    {
        /// <summary>
        /// This layout must contain the tagList and searchBox children that SetBindings looks up.
        /// </summary>
        public static readonly int LayoutId = Resource.Layout.Widget_Field_TagSelector;
        private TagSelectorListView _listView;
        private SearchEditText _searchBox;

        /// <summary>
        /// Only the setter does anything. The getter always returns an empty array, which is why
        /// the binding below is one-way from the view model.
        /// </summary>
        public bool[] Selections
        {
            get { return new bool[0]; }
            set { UpdateSelections(value); }
        }

        public IFieldConverter FieldConverter { get; set; }

        public TagSelectorView(Context context) : base(context)
        {
        }

        public TagSelectorView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TagSelectorView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, null, viewModel);

            // Both lookups depend on the inflated layout. If tagList is missing, the adapter
            // assignment throws.
            _listView = FindViewById<TagSelectorListView>(Resource.Id.tagList);
            _listView.Adapter = new TagSelectorListAdapter(Context, BindingContext);
            _searchBox = FindViewById<SearchEditText>(Resource.Id.searchBox);

            MvxFluentBindingDescriptionSet<TagSelectorView, TagSelectorViewModel> set = this.CreateBindingSet<TagSelectorView, TagSelectorViewModel>();
            set.Bind(_listView).For(view => view.ItemsSource).To(vm => vm.Tags).OneWay();
            set.Bind(_listView).For(view => view.ItemClickCommand).To(vm => vm.TagSelectedCommand).OneWay();
            // Text flows only to SearchTerm. The reverse direction goes through the custom
            // "EmptyStringPropagate" target rather than Text.
            set.Bind(_searchBox.EditText).For(t => t.Text).To(vm => vm.SearchTerm).OneWayToSource();
            set.Bind(_searchBox.EditText).For("EmptyStringPropagate").To(vm => vm.SearchTerm).OneWay();
            set.Bind(_searchBox.EditText).For(t => t.Hint).To(vm => vm.SearchPlaceHolderText).OneWay();
            set.Bind(_searchBox.ClearSearchButton).For("Click").To(vm => vm.ClearSearchCommand);
            // Both search controls get content descriptions from AccessibilityId through the
            // StringSuffix converter, each with its own suffix parameter.
            set.Bind(_searchBox.EditText).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_search_value");
            set.Bind(_searchBox.StartSearchButton).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_search_start");
            // Apply pushes the current Selections immediately. _listView is already assigned at
            // that point, so UpdateSelections takes effect.
            set.Bind(this).For(view => view.Selections).To(vm => vm.Selections).OneWay();
            set.Apply();

            _searchBox.EditText.SetFilters(new IInputFilter[] { new SpaceDisablerInputFilter() });
        }

        private void UpdateSelections(bool[] selections)
        {
            // Selections that arrive before SetBindings has run are dropped.
            if (_listView == null)
            {
                return;
            }

            // Entry i sets the checked state of list position i. For example, [true, false, true]
            // checks 0 and 2 and unchecks 1. Positions past the array's length keep their state,
            // and a null array throws.
            for (int i = 0; i < selections.Length; i++)
            {
                _listView.SetItemChecked(i, selections[i]);
            }
        }

        private class SpaceDisablerInputFilter : Object, IInputFilter
        {
            /// <summary>
            /// Returning null accepts the input unchanged, and returning an empty string drops it.
            /// Only input that is exactly one space is dropped, so pasted text such as "a b"
            /// passes.
            /// </summary>
            public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                string keyPressed = source.ToString();

                if (keyPressed == " ")
                {
                    return new String(string.Empty);
                }

                return null;
            }
        }
    }
}
