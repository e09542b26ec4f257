/*
 * Shows the read-state tag selector, a search box and a list of tags, wired to a
 * TagSelectorViewModel. SetBindings finds the list and search box and gives the list its adapter,
 * so it must run before selections can show; until then UpdateSelections does nothing. Typed
 * search text flows from the box to the view model. Tags, the item click command, the hint,
 * accessibility labels and checked states flow from the view model to the views. A nested input
 * filter rejects a single typed space.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.Field.Edit;
using Android.Runtime;
using App.DorvaLin.Droid.Core.Views.Widget.Field.Global;

namespace DorvaLin.Android.Core.Views.Widget.Field.Tags.TagSelector
{
    [InflateWidgetView]
    [WidgetViewForAttribute(typeof(TagSelectorViewModel), FormState.Read, FormStyle.Default)]
    [Register("dorvaLin.android.core.views.widget.field.tags.tagselector.TagSelectorView")]
    public class TagSelectorView : BindingOwnerLinearLayout, IBindingOwnerWidgetView, IScrollableWidgetView
    {
        public static readonly int LayoutId = Resource.Layout.Widget_Field_TagSelector;

        private TagSelectorListView _listView;
        private SearchEditText _searchBox;

        /// <summary>
        /// The getter always returns an empty array, so reading the property never reflects the
        /// list; only the setter does work, applying the array to the list's checked rows.
        /// </summary>
        public bool[] Selections
        {
            get { return new bool[0]; }
            set { UpdateSelections(value); }
        }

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
            // The binding context is built here rather than in a constructor, with the widget's
            // view model as data context, and the adapter below is handed the same context.
            BindingContext = new MvxAndroidBindingContext(Context, null, viewModel);

            _listView = FindViewById<TagSelectorListView>(Resource.Id.tagList);
            _listView.Adapter = new TagSelectorListAdapter(Context, BindingContext);

            _searchBox = FindViewById<SearchEditText>(Resource.Id.searchBox);

            var set = this.CreateBindingSet<TagSelectorView, TagSelectorViewModel>();

            set.Bind(_listView)
                .For(view => view.ItemsSource)
                .To(vm => vm.Tags)
                .OneWay();

            set.Bind(_listView)
                .For(view => view.ItemClickCommand)
                .To(vm => vm.TagSelectedCommand)
                .OneWay();

            // The two SearchTerm bindings split the directions: typing updates SearchTerm through
            // Text, while changes coming from the view model reach the box only through the custom
            // EmptyStringPropagate target below.
            set.Bind(_searchBox.EditText)
                .For(t => t.Text)
                .To(vm => vm.SearchTerm)
                .OneWayToSource();

            set.Bind(_searchBox.EditText)
                .For("EmptyStringPropagate")
                .To(vm => vm.SearchTerm)
                .OneWay();

            set.Bind(_searchBox.EditText)
                .For(t => t.Hint)
                .To(vm => vm.SearchPlaceHolderText)
                .OneWay();

            set.Bind(_searchBox.ClearSearchButton)
                .For("Click")
                .To(vm => vm.ClearSearchCommand);

            // Both accessibility labels come from the same AccessibilityId, given different suffix
            // parameters so the two controls stay distinct.
            set.Bind(_searchBox.EditText)
                .For("ContentDescription")
                .To(vm => vm.AccessibilityId)
                .WithConversion("StringSuffix", "_search_value");

            set.Bind(_searchBox.StartSearchButton)
                .For("ContentDescription")
                .To(vm => vm.AccessibilityId)
                .WithConversion("StringSuffix", "_search_start");

            set.Bind(this)
                .For(view => view.Selections)
                .To(vm => vm.Selections)
                .OneWay();

            set.Apply();

            // Set after Apply, and SetFilters replaces the EditText's whole filter array, so any
            // filter set earlier on it is dropped.
            _searchBox.EditText.SetFilters(new IInputFilter[] { new SpaceDisablerInputFilter() });
        }

        private void UpdateSelections(bool[] selections)
        {
            // Selections pushed before SetBindings has found the list are dropped, not kept for
            // later.
            if (_listView == null)
                return;

            // Only indices present in the array are set; rows past its length keep whatever
            // checked state they had.
            for (int i = 0; i < selections.Length; i++)
            {
                _listView.SetItemChecked(i, selections[i]);
            }
        }

        /// <summary>
        /// Rejects input whose inserted text is exactly one space by returning an empty string in
        /// its place; returning null accepts any other input unchanged, so a pasted "a b" still
        /// passes.
        /// </summary>
        private class SpaceDisablerInputFilter : Java.Lang.Object, IInputFilter
        {
            public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                if (source.ToString() == " ")
                {
                    return new Java.Lang.String(string.Empty);
                }

                return null;
            }
        }
    }
}
