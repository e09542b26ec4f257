/*
 * Fixes the row view type of the generic adaptive list to BindingOwnerListViewItem, leaving only
 * the item view model type open.
 */
using Android.Content;
using Android.Util;
using DorvaLin.Android.Core.Views.Bindable;

namespace DorvaLin.Android.Core.Views.Custom
{
    /// <summary>
    /// An <see cref="AdaptiveListView{TItemViewModelType, TItemView}"/> whose rows are plain
    /// <see cref="BindingOwnerListViewItem"/>s.
    /// </summary>
    public abstract class AdaptiveListView<TItemViewModelType> : AdaptiveListView<TItemViewModelType, BindingOwnerListViewItem>
    {
        protected AdaptiveListView(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// Each constructor forwards unchanged to the matching base one; the attribute-set forms
        /// let Android build the view from layout XML.
        /// </summary>
        protected AdaptiveListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected AdaptiveListView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }
    }
}
