// Stand-in for the Android host API: androidx.viewpager (ViewPager shows the page of its current item, made by its
// adapter; a sideways drag turns it) and androidx.coordinatorlayout (CoordinatorLayout, a frame of its children).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.ViewPager.Widget
{
    [Register("androidx/viewpager/widget/PagerAdapter", DoNotGenerateAcw = true)]
    public abstract partial class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new Java.Lang.IllegalStateException("Required method instantiateItem was not overridden");

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => throw new Java.Lang.IllegalStateException("Required method destroyItem was not overridden");
    }

    [Register("androidx/viewpager/widget/ViewPager", DoNotGenerateAcw = true)]
    public partial class ViewPager : ViewGroup
    {
        PagerAdapter _adapter;
        Java.Lang.Object _page;

        public ViewPager(Context context)
            : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;

        public int CurrentItem { get; private set; }

        public PagerAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                ShowPage(null, 0);
                if (_adapter != null)
                {
                    _adapter.DataSetChanged -= OnAdapterDataSetChanged;
                }
                _adapter = value;
                if (_adapter != null)
                {
                    _adapter.DataSetChanged += OnAdapterDataSetChanged;
                }
                Populate(CurrentItem);
            }
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // smoothScroll is ignored and item is not clamped; ViewPager clamps it to 0..Count-1,
            // while here an item out of range leaves the pager with no page.
            Populate(item);
        }

        // As on a device, a pager makes its pages at its first layout (here: when it is attached), not before.
        void Populate(int item)
        {
            CurrentItem = item;
            if (IsAttachedToWindow)
            {
                ShowPage(_adapter, item);
            }
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            if (_page == null)
            {
                ShowPage(_adapter, CurrentItem);
            }
        }

        // A finger moved sideways further than the touch slop and lifted swipes to the next item (to the left) or the previous.
        float _downX;

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (ev.ActionMasked == MotionEventActions.Down)
            {
                _downX = ev.GetX();
            }
            else if (ev.ActionMasked == MotionEventActions.Up && Math.Abs(ev.GetX() - _downX) > 24)
            {
                // A fixed 24 pixels stands for the device's touch slop, and a swipe past the first
                // or last item is not clamped as ViewPager clamps it.
                Swipe(CurrentItem + (ev.GetX() < _downX ? 1 : -1));
                return true;
            }
            return false;
        }

        // The user swipes to the item: the drag, the settling and the new page, as the pager tells it.
        public void Swipe(int item)
        {
            PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(1));
            CurrentItem = item;
            PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(2));
            ShowPage(_adapter, item);
            PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(0));
        }

        void ShowPage(PagerAdapter adapter, int item)
        {
            if (_page != null)
            {
                _adapter?.DestroyItem(this, CurrentItem, _page);
                _page = null;
            }
            CurrentItem = item;
            if (adapter != null && item >= 0 && item < adapter.Count)
            {
                // Only the current item's page exists; ViewPager also keeps one page on each side
                // of it by default.
                _page = adapter.InstantiateItem(this, item);
            }
        }

        /// <summary>
        /// Pages are never positioned here, unlike ViewPager, which lays them side by side.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }

        public class PageScrollStateChangedEventArgs : EventArgs
        {
            public PageScrollStateChangedEventArgs(int state)
            {
                State = state;
            }

            public int State { get; }
        }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    // The detach of the view reaches the public OnDetachedFromWindow that the Java class has.
    public abstract class CoordinatorLayoutBase : Android.Widget.FrameLayout
    {
        protected CoordinatorLayoutBase(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected override void OnDetachedFromWindow() => DetachedFromWindow();

        internal abstract void DetachedFromWindow();

        internal void ViewDetachedFromWindow() => base.OnDetachedFromWindow();
    }

    [Register("androidx/coordinatorlayout/widget/CoordinatorLayout", DoNotGenerateAcw = true)]
    public partial class CoordinatorLayout : CoordinatorLayoutBase
    {
        public CoordinatorLayout(Context context)
            : base(context, null)
        {
        }

        public CoordinatorLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>
        /// defStyleAttr is ignored.
        /// </summary>
        public CoordinatorLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs)
        {
        }

        public new virtual void OnDetachedFromWindow() => ViewDetachedFromWindow();

        internal override void DetachedFromWindow() => OnDetachedFromWindow();
    }
}
