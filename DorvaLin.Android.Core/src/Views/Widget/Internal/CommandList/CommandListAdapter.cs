/*
 * Fills each row of a command list. For every item it creates a binding context over the item and
 * binds caption, description, left icon and right icon from ICommandItem. It then adds an
 * accessibility content description for the two toolbar item types. Whether left icons are shown
 * is fixed when the adapter is built.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Common.Executable;


namespace DorvaLin.Android.Core.Views.Widget.Internal.CommandList
{
    public class CommandListAdapter : BindableAdapter
    {
        /// <summary>
        /// Read only in SetBindingsForItem; because it never changes, every row of one adapter
        /// either binds its left icon or hides it.
        /// </summary>
        private readonly bool _iconsVisible;

        public CommandListAdapter(Context context, IMvxBindingContext bindingContext, bool iconsVisible) : base(context, bindingContext)
        {
            this._iconsVisible = iconsVisible;
            this.ItemTemplateId = Resource.Layout.Widget_Popup_CommandListItem;
        }

        protected override void SetBindingsForItem(int position, View view, object itemDataContext)
        {
            var mainTextView = view.FindViewById<TextView>(Resource.Id.itemMainText);
            var subTextView = view.FindViewById<TextView>(Resource.Id.itemSubText);
            var iconView = view.FindViewById<ImageView>(Resource.Id.itemIcon);
            var rightIconView = view.FindViewById<ImageView>(Resource.Id.itemRightIcon);

            var listItemView = (BindingOwnerListViewItem) view;
            listItemView.BindingContext = new MvxBindingContext(itemDataContext);

            var set = listItemView.CreateBindingSet<BindingOwnerListViewItem, ICommandItem>();

            set.Bind(mainTextView).For(itemView => itemView.Text).To(commandItem => commandItem.Caption).OneWay();
            set.Bind(subTextView).For(itemView => itemView.Text).To(commandItem => commandItem.Description).OneWay();
            // Description feeds both the sub-text and, through the VisibilityString converter,
            // that line's visibility; the right icon below follows the same pattern with
            // RightIcon.
            set.Bind(subTextView).For(itemView => itemView.Visibility).To(commandItem => commandItem.Description).WithConversion("VisibilityString").OneWay();

            if (_iconsVisible)
            {
                set.Bind(iconView).For("CrossImage").To(commandItem => commandItem.Icon).OneWay();
            }
            else
            {
                // The icon view is hidden directly and left unbound, so no Icon value is read when
                // icons are off.
                iconView.Visibility = ViewStates.Gone;
            }

            set.Bind(rightIconView).For("DrawableName").To(commandItem => commandItem.RightIcon).OneWay();
            set.Bind(rightIconView).For(itemView => itemView.Visibility).To(commandItem => commandItem.RightIcon).WithConversion("VisibilityString").OneWay();
            set.Apply();

            // These bindings are applied outside the set because they target AccessibilityId on
            // the concrete toolbar types rather than ICommandItem; items of any other type get no
            // content description.
            if (itemDataContext is ToolbarCommandItemViewModel)
            {
                listItemView.CreateBinding(mainTextView).For("ContentDescription").To((ToolbarCommandItemViewModel vm) => vm.AccessibilityId).OneWay().Apply();
            }

            if (itemDataContext is ToolbarItemListViewModel)
            {
                listItemView.CreateBinding(mainTextView).For("ContentDescription").To((ToolbarItemListViewModel vm) => vm.AccessibilityId).OneWay().Apply();
            }
        }
    }
}
