/*
 * Feeds a ViewPager that looks endless: Count is int.MaxValue and the current position starts in
 * the middle, yet only three data objects exist, held as the previous, current and next page. Each
 * page the ViewPager asks for is mapped to one of these three slots by comparing its position with
 * CurrentPosition. The page is then inflated from PageLayoutId, given a binding context over that
 * slot's object and handed to the subclass's SetBindingsForItem. The owner must fill all three
 * pages before they are instantiated and move CurrentPosition as the user swipes, as
 * BindableViewPager does.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using AndroidX.ViewPager.Widget;
using Java.Lang;
using Cirrious.MvvmCross.Binding.BindingContext;
using Object = Java.Lang.Object;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public abstract class BindablePagerAdapter : PagerAdapter
    {
        private const int NEXT_PAGE = 2;
        private const int CURRENT_PAGE = 1;
        private const int PREVIOUS_PAGE = 0;
        private const int MAX_SWIPES_ALLOWED = int.MaxValue;
        /// <summary>
        /// Equals int.MaxValue / 2 with integer division, so the start position leaves about a
        /// billion pages to swipe in each direction.
        /// </summary>
        private const int CENTER_OF_SWIPEABLE_RANGE = 1073741823;
        /// <summary>
        /// Keys 0, 1 and 2 hold the previous, current and next page data; reading a key that was
        /// never set throws KeyNotFoundException.
        /// </summary>
        private readonly IDictionary<int, object> _itemsToViews = (IDictionary<int, object>)new Dictionary<int, object>();
        public int CurrentPosition { get; set; } = CENTER_OF_SWIPEABLE_RANGE;

        protected abstract int PageLayoutId { get; }

        private Context Context { get; set; }

        public sealed override int Count => int.MaxValue;

        public object NextPage
        {
            get => this._itemsToViews[2];
            set => this._itemsToViews[2] = value;
        }

        public object CurrentPage
        {
            get => this._itemsToViews[1];
            set => this._itemsToViews[1] = value;
        }

        public object PreviousPage
        {
            get => this._itemsToViews[0];
            set => this._itemsToViews[0] = value;
        }

        protected BindablePagerAdapter(Context context) => this.Context = context;

        public override bool IsViewFromObject(View view, Object @object) => view == @object;

        public override void DestroyItem(ViewGroup container, int position, Object objectValue)
        {
            container.RemoveView((View)objectValue);
        }

        public override Object InstantiateItem(ViewGroup container, int position)
        {
            int actualPosition = this.GetActualPosition(position);
            View view = LayoutInflater.From(Context).Inflate(this.PageLayoutId, (ViewGroup)null, false);
            object itemsToView = this._itemsToViews[actualPosition];
            // The root of the inflated layout must implement IBindingOwnerView, or this cast
            // throws.
            IBindingOwnerView bindingView = (IBindingOwnerView)view;
            container.AddView(view);
            bindingView.BindingContext = (IMvxBindingContext)new MvxBindingContext(itemsToView);
            this.SetBindingsForItem(actualPosition, view, itemsToView);
            return (Object)view;
        }

        /// <summary>
        /// Maps an adapter position to a slot by comparing it with CurrentPosition: with
        /// CurrentPosition 1073741823, position 1073741824 gives 2 (next), 1073741822 gives 0
        /// (previous) and 1073741823 itself gives 1 (current).
        /// </summary>
        private int GetActualPosition(int position)
        {
            if (position > this.CurrentPosition)
                return 2;
            return position < this.CurrentPosition ? 0 : 1;
        }

        protected abstract void SetBindingsForItem(
          int position,
          View view,
          object itemDataContext);
    }
}
