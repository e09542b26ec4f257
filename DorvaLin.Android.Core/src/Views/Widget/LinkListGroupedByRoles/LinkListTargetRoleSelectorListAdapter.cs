/*
 * Adapter that lists LinkListTargetRole entries, each shown by its caption in a suggestion list
 * item layout.
 */
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles;

namespace DorvaLin.Android.Core.Views.Widget.LinkListGroupedByRoles
{
    public class LinkListTargetRoleSelectorListAdapter : BindableAdapter<LinkListTargetRole>
    {
        public LinkListTargetRoleSelectorListAdapter(Context context, IMvxBindingContext bindingContext) : base(
            context, bindingContext)
        {
            ItemTemplateId = Resource.Layout.Widget_Field_SuggestionListItem;
        }

        protected override void SetBindingsForItem(int position, global::Android.Views.View view, LinkListTargetRole targetRole)
        {
            var itemMainText = view.FindViewById<TextView>(Resource.Id.itemMainText);

            // The cast requires the root of the item template to be a BindingOwnerListViewItem;
            // otherwise it throws InvalidCastException. Each row gets a new binding context whose
            // source is the role at this position, so the bindings below read from that role.
            var itemView = (BindingOwnerListViewItem) view;
            itemView.BindingContext = new MvxBindingContext(targetRole);

            var bindingSet = itemView.CreateBindingSet<BindingOwnerListViewItem, LinkListTargetRole>();
            // Only the main text is bound, one way from Caption.
            bindingSet.Bind(itemMainText).For(itemView => itemView.Text).To(suggestion => suggestion.Caption).OneWay();
            bindingSet.Apply();
        }
    }
}
