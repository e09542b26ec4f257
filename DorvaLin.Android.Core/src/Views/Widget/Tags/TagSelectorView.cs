/*
 * Binds a TagSelectorViewModel to a tag list and a search box with MvvmCross. SetBindings finds
 * both child views, gives the list an adapter that shares this view's binding context, then binds
 * the model's tags, commands, search term, hint, accessibility ids and selections. The view
 * model's Selections list is pushed into this view and copied onto the list's checked items. A
 * space typed on its own into the search box is dropped.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using System.Collections.Generic;
using Android.Widget;
using Java.Lang;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Tags;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using ICharSequence = Java.Lang.ICharSequence;

namespace DorvaLin.Android.Core.Views.Widget.Tags;

[InflateWidgetView]
[WidgetViewFor(typeof(TagSelectorViewModel))]
[Register("dorvaLin.android.core.views.widget.tags.TagSelectorView")]
public class TagSelectorView : BindingOwnerLinearLayout, IBindingOwnerWidgetView, IScrollableWidgetView
{
    private TagSelectorListView? _listView;
    private SearchEditText? _searchBox;
    /// <summary>
    /// A value set before SetBindings runs is kept here but only reaches the list when Selections
    /// is set again.
    /// </summary>
    private IReadOnlyList<bool>? _selections;

    public IReadOnlyList<bool>? Selections
    {
        get => _selections;
        set
        {
            _selections = value;
            UpdateSelections();
        }
    }

    public static readonly int LayoutId = Resource.Layout.Widget_Tags_TagSelector;

    public TagSelectorView(Context context) : base(context)
    {
    }

    public TagSelectorView(Context context, IAttributeSet? attrs) : base(context, attrs)
    {
    }

    public TagSelectorView(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
    }

    public void SetBindings(WidgetViewModel viewModel)
    {
        // The context has to exist before the adapter below, which receives it, and before
        // CreateBindingSet.
        BindingContext = new MvxBindingContext(viewModel);

        _listView = FindViewById<TagSelectorListView>(DorvaLin.Android.Core.Resource.Id.tagList);
        _listView.Adapter = new TagSelectorListAdapter(Context, BindingContext);

        _searchBox = FindViewById<SearchEditText>(DorvaLin.Android.Core.Resource.Id.searchBox);

        var bindingSet = this.CreateBindingSet<TagSelectorView, TagSelectorViewModel>();

        bindingSet.Bind(_listView).For(view => view.ItemsSource).To(vm => vm.Tags).OneWay();
        bindingSet.Bind(_listView).For(view => view.ItemClickCommand).To(vm => vm.TagSelectedCommand).OneWay();

        // SearchTerm is bound in two directions on separate targets: typed text goes to the model
        // through Text, and model changes come back only through the custom "EmptyStringPropagate"
        // target.
        bindingSet.Bind(_searchBox.EditText).For(t => t.Text).To(vm => vm.SearchTerm).OneWayToSource();
        bindingSet.Bind(_searchBox.EditText).For("EmptyStringPropagate").To(vm => vm.SearchTerm).OneWay();
        bindingSet.Bind(_searchBox.EditText).For(t => t.Hint).To(vm => vm.SearchPlaceHolderText).OneWay();
        bindingSet.Bind(_searchBox.ClearSearchButton).For("Click").To(vm => vm.ClearSearchCommand).OneWay();
        // Both search controls take their ContentDescription from the same AccessibilityId and
        // differ only in the converter parameter.
        bindingSet.Bind(_searchBox.EditText).For("ContentDescription").To(vm => vm.AccessibilityId)
            .WithConversion("StringSuffix", "_search_value");
        bindingSet.Bind(_searchBox.StartSearchButton).For("ContentDescription").To(vm => vm.AccessibilityId)
            .WithConversion("StringSuffix", "_search_start");

        // Each update from the model runs the Selections setter, which calls UpdateSelections.
        bindingSet.Bind(this).For(view => view.Selections).To(vm => vm.Selections).OneWay();

        bindingSet.Apply();

        // SetFilters replaces any filters the EditText already has with this one.
        _searchBox.EditText.SetFilters(new global::Android.Text.IInputFilter[] { new SpaceDisablerInputFilter() });
    }

    /// <summary>
    /// Item i of Selections sets the checked state of list position i. Positions at or beyond
    /// Selections.Count keep their state.
    /// </summary>
    private void UpdateSelections()
    {
        if (_listView == null || _selections == null) return;
        for (var i = 0; i < _selections.Count; i++)
        {
            _listView.SetItemChecked(i, _selections[i]);
        }
    }

    private class SpaceDisablerInputFilter : Java.Lang.Object, global::Android.Text.IInputFilter
    {
        public ICharSequence? FilterFormatted(ICharSequence? source, int start, int end, global::Android.Text.ISpanned? dest,
            int dstart, int dend)
        {
            // Only a typed chunk that is exactly one space is replaced by empty text. Pasted "a b"
            // passes unchanged, and returning null keeps the typed text as it is.
            if (source?.ToString() == " ")
                return new Java.Lang.String(string.Empty);

            return null;
        }
    }
}
