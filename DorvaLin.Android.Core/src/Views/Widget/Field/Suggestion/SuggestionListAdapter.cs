/*
 * Shows suggestion items in a list using the suggestion list item layout. For each item it binds
 * the item's main text view one-way to the suggestion's display value.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Suggestion;

namespace DorvaLin.Android.Core.Views.Widget.Field.Suggestion
{
    public class SuggestionListAdapter : Bindable.BindableAdapter<SuggestionItemViewModel>
    {
        public SuggestionListAdapter(Context context, IMvxBindingContext bindingContext) : base(context, bindingContext)
        {
            ItemTemplateId = Resource.Layout.Widget_Field_SuggestionListItem;
        }

        protected override void SetBindingsForItem(int position, View view, SuggestionItemViewModel itemDataContext)
        {
            var itemText = view.FindViewById<TextView>(Resource.Id.itemMainText);

            // The cast needs the item layout to inflate as a BindingOwnerListViewItem; a new
            // binding context is made on each call, so a recycled view gets bindings for its
            // current item.
            var listItemView = (Bindable.BindingOwnerListViewItem) view;
            listItemView.BindingContext = new MvxBindingContext(itemDataContext);

            var bindingSet = listItemView.CreateBindingSet<Bindable.BindingOwnerListViewItem, SuggestionItemViewModel>();
            bindingSet.Bind(itemText).For(itemView => itemView.Text).To(suggestion => suggestion.DisplayValue).OneWay();
            bindingSet.Apply();
        }
    }
}
