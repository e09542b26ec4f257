/*
 * List adapter for the tag selector that inflates a fixed item layout and binds each item's tag
 * text and new-tag text once from a TagSelectorItemViewModel.
 */
namespace DorvaLin.Android.Core.Views.Widget.Tags
{
    using global::Android.Content;
    using global::Android.Views;
    using global::Android.Widget;

    using Cirrious.MvvmCross.Binding.BindingContext;

    using DorvaLin.Android.Core.Views.Bindable;
    using DorvaLin.Core.DSL.ViewModel.Widget.Tags;

    using Resource = _Microsoft.Android.Resource.Designer.Resource;

    public class TagSelectorListAdapter : BindableAdapter
    {
        public TagSelectorListAdapter(Context context, IMvxBindingContext bindingContext) : base(context, bindingContext)
        {
            // Every row is inflated from this layout, and the bindings below expect the
            // itemMainText and newTagText ids in it.
            ItemTemplateId = Resource.Layout.Widget_Tags_TagSelectorListItem;
        }
        
        protected override void SetBindingsForItem(int position, View view, object itemDataContext)
        {
            var tagTextView = view.FindViewById<TextView>(Resource.Id.itemMainText);
            var newTagTextView = view.FindViewById<TextView>(Resource.Id.newTagText);

            // The inflated root must be a BindingOwnerListViewItem; any other root makes this cast
            // throw.
            var listItemView = (BindingOwnerListViewItem)view;
            // A new context per call rebinds a recycled row to the item now at this position.
            listItemView.BindingContext = new MvxBindingContext(itemDataContext);

            var bindingSet = listItemView.CreateBindingSet<BindingOwnerListViewItem, TagSelectorItemViewModel>();

            // OneTime sets the text once when the set is applied; later changes on the item view
            // model do not update the row.
            bindingSet.Bind(tagTextView)
                .For(v => v.Text)
                .To(vm => vm.Tag)
                .OneTime();
            bindingSet.Bind(newTagTextView)
                .For(v => v.Text)
                .To(vm => vm.NewTagText)
                .OneTime();

            bindingSet.Apply();
        }
    }
}
