/*
 * Displays tag choices in a bindable list. The adapter inflates an item template for each tag. It
 * gives each row its own binding context built from the item's view model, then binds the tag text
 * and the new-tag text once.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;

namespace DorvaLin.Android.Core.Views.Widget.Field.Tag
{
    /// <summary>
    /// The item template is fixed in the constructor, so every row uses the same layout.
    /// </summary>
    public class TagSelectorListAdapter : BindableAdapter<TagSelectorItemViewModel>
    {
        public TagSelectorListAdapter(Context context, IMvxBindingContext bindingContext) : base(context, bindingContext)
        {
            ItemTemplateId = Resource.Layout.Widget_Field_TagSelectorListItem;
        }

        protected override void SetBindingsForItem(int position, View view, TagSelectorItemViewModel itemDataContext)
        {
            var itemMainText = view.FindViewById<TextView>(Resource.Id.itemMainText);
            var newTagText = view.FindViewById<TextView>(Resource.Id.newTagText);
            // The template's root view must be a BindingOwnerListViewItem, or this cast throws.
            var listViewItem = (BindingOwnerListViewItem)view;
            // Each row gets a fresh binding context over its own item, so bindings never point at
            // a previous item's data when a row is reused.
            listViewItem.BindingContext = new MvxBindingContext(itemDataContext);
            var set = listViewItem.CreateBindingSet<BindingOwnerListViewItem, TagSelectorItemViewModel>();
            // OneTime bindings copy the values when the row is bound and do not track later
            // changes. New-tag text goes through the custom TranslationText target.
            set.Bind(itemMainText).For(itemView => itemView.Text).To(vm => vm.Tag).OneTime();
            set.Bind(newTagText).For("TranslationText").To(vm => vm.NewTagText).OneTime();
            set.Apply();
        }
    }

    /// <summary>
    /// Three constructors cover creation from code and from XML, with or without a default style
    /// attribute.
    /// </summary>
    [global::Android.Runtime.Register("dorvaLin.android.core.views.widget.field.tag.TagSelectorListView")]
    public class TagSelectorListView : BindableListView<TagSelectorItemViewModel>
    {
        public TagSelectorListView(Context context) : base(context)
        {
        }

        public TagSelectorListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TagSelectorListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }
    }
}
