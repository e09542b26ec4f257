// Stand-in for the Android host API, written from its callers (the calendar views of DorvaLin.Android.Core): the scroll
// position of a view (ScrollTo tells OnScrollChanged), the three-argument NestedScrollView constructor, the page position
// hook of PagerAdapter and its data-set change (the pager remakes a page whose item is gone), Resources.GetDimension, CoordinatorLayout's layout parameters with their behavior, and Material's AppBarLayout (a vertical
// LinearLayout whose children carry scroll flags) with its ScrollingViewBehavior.
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Views
{
    public partial class View
    {
        public int ScrollX { get; private set; }

        public int ScrollY { get; private set; }

        public virtual void ScrollTo(int x, int y)
        {
            int oldX = ScrollX, oldY = ScrollY;
            if (oldX == x && oldY == y)
            {
                return;
            }
            ScrollX = x;
            ScrollY = y;
            OnScrollChanged(x, y, oldX, oldY);
        }

        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            RaiseScrollChange(l, t, oldl, oldt);
        }
    }
}

namespace Android.Content.Res
{
    public partial class Resources
    {
        // A dimension resource in pixels, unrounded.
        public virtual float GetDimension(int id) => Dimension(Value(id));
    }
}

namespace AndroidX.Core.Widget
{
    public partial class NestedScrollView
    {
        public NestedScrollView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs)
        {
        }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract partial class PagerAdapter
    {
        // The item keeps its position / is gone from the adapter (its page is made anew).
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;

        internal event System.Action DataSetChanged;

        // Tells the pager showing this adapter that its items changed.
        public void NotifyDataSetChanged()
        {
            DataSetChanged?.Invoke();
        }
    }

    public partial class ViewPager
    {
        // The shown page is made anew when the adapter says its item is gone (or none was shown yet).
        void OnAdapterDataSetChanged()
        {
            if (IsAttachedToWindow && _page == null || _page != null && _adapter.GetItemPosition(_page) == PagerAdapter.PositionNone)
            {
                ShowPage(_adapter, CurrentItem);
            }
        }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    public partial class CoordinatorLayout
    {
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        }

        // How a child of the coordinator moves with its siblings.
        [Register("androidx/coordinatorlayout/widget/CoordinatorLayout$Behavior", DoNotGenerateAcw = true)]
        public abstract class Behavior : Java.Lang.Object
        {
        }

        [Register("androidx/coordinatorlayout/widget/CoordinatorLayout$LayoutParams", DoNotGenerateAcw = true)]
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public Behavior Behavior { get; set; }
        }
    }
}

namespace Google.Android.Material.AppBar
{
    [Register("com/google/android/material/appbar/AppBarLayout", DoNotGenerateAcw = true)]
    public class AppBarLayout : global::Android.Widget.LinearLayout
    {
        public AppBarLayout(Context context)
            : base(context)
        {
            Orientation = global::Android.Widget.Orientation.Vertical;
        }

        public AppBarLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Orientation = global::Android.Widget.Orientation.Vertical;
        }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        }

        [Register("com/google/android/material/appbar/AppBarLayout$LayoutParams", DoNotGenerateAcw = true)]
        public new class LayoutParams : global::Android.Widget.LinearLayout.LayoutParams
        {
            // The child scrolls off with the content / comes back on any scroll towards it / snaps to fully shown or hidden.
            public const int ScrollFlagScroll = 1;
            public const int ScrollFlagEnterAlways = 4;
            public const int ScrollFlagSnap = 16;

            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public int ScrollFlags { get; set; }
        }

        // Lays the scrolling sibling out below the app bar in a CoordinatorLayout.
        [Register("com/google/android/material/appbar/AppBarLayout$ScrollingViewBehavior", DoNotGenerateAcw = true)]
        public class ScrollingViewBehavior : AndroidX.CoordinatorLayout.Widget.CoordinatorLayout.Behavior
        {
            public ScrollingViewBehavior()
            {
            }
        }
    }
}
