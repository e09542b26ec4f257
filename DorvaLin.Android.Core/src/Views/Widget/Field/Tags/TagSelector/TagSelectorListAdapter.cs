/*
 * Binds each row of the tag selector list: the constructor picks the row layout, and for every
 * item the row gets its own binding context over that item's data, to which two text views are
 * bound.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;

namespace DorvaLin.Android.Core.Views.Widget.Field.Tags.TagSelector
{
    public class TagSelectorListAdapter : BindableAdapter
    {
        public TagSelectorListAdapter(Context context, IMvxBindingContext bindingContext) : base(context, bindingContext)
        {
            ItemTemplateId = Resource.Layout.Widget_Field_TagSelectorListItem;
        }

        protected override void SetBindingsForItem(int position, View view, object itemDataContext)
        {
            var mainText = view.FindViewById<TextView>(Resource.Id.itemMainText);
            var newTag = view.FindViewById<TextView>(Resource.Id.newTagText);

            // The cast requires the row layout's root to be a BindingOwnerListViewItem; any other
            // root type throws here.
            var listItem = (BindingOwnerListViewItem) view;
            listItem.BindingContext = new MvxBindingContext(itemDataContext);
            
            var set = listItem.CreateBindingSet<BindingOwnerListViewItem, TagSelectorItemViewModel>();
            
            // OneTime bindings read the item's values when the row is bound and do not follow
            // later changes to that item.
            set.Bind(mainText)
                .For(itemView => itemView.Text)
                .To(vm => vm.Tag)
                .OneTime();

            set.Bind(newTag)
                .For("TranslationText")
                .To(vm => vm.NewTagText)
                .OneTime();

            set.Apply();
        }
    }
}
