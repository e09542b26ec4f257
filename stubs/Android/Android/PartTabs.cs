// Stand-in for the Android host API, written from its callers (the part selector of DorvaLin.Android.Core): the
// View.ScrollChange event (raised by OnScrollChanged), HorizontalScrollView, GradientDrawable (orientation and colors
// kept; the host draws nothing) and Material's TabLayout: a horizontal strip of tabs, each a TabView holding the
// caller's custom view; the first tab added is selected, and selecting another tab raises TabSelected.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Views
{
    public partial class View
    {
        public event EventHandler<ScrollChangeEventArgs> ScrollChange;

        void RaiseScrollChange(int scrollX, int scrollY, int oldScrollX, int oldScrollY)
        {
            ScrollChange?.Invoke(this, new ScrollChangeEventArgs(this, scrollX, scrollY, oldScrollX, oldScrollY));
        }

        public class ScrollChangeEventArgs : EventArgs
        {
            public ScrollChangeEventArgs(View v, int scrollX, int scrollY, int oldScrollX, int oldScrollY)
            {
                V = v;
                ScrollX = scrollX;
                ScrollY = scrollY;
                OldScrollX = oldScrollX;
                OldScrollY = oldScrollY;
            }

            public View V { get; }

            public int ScrollX { get; }

            public int ScrollY { get; }

            public int OldScrollX { get; }

            public int OldScrollY { get; }
        }
    }
}

namespace Android.Widget
{
    /// <summary>
    /// Android's HorizontalScrollView throws IllegalStateException when a second direct child is
    /// added, but this stub has no such check.
    /// </summary>
    [Register("android/widget/HorizontalScrollView", DoNotGenerateAcw = true)]
    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context)
            : base(context)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }
}

namespace Android.Graphics.Drawables
{
    [Register("android/graphics/drawable/GradientDrawable", DoNotGenerateAcw = true)]
    public class GradientDrawable : Drawable
    {
        readonly Orientation _orientation;
        readonly int[] _colors;

        public GradientDrawable(Orientation orientation, int[] colors)
        {
            _orientation = orientation;
            _colors = colors;
        }

        public enum Orientation
        {
            TopBottom,
            TrBl,
            RightLeft,
            BrTl,
            BottomTop,
            BlTr,
            LeftRight,
            TlBr,
        }
    }
}

namespace Google.Android.Material.Tabs
{
    [Register("com/google/android/material/tabs/TabLayout", DoNotGenerateAcw = true)]
    public class TabLayout : HorizontalScrollView
    {
        readonly List<Tab> _tabs = new List<Tab>();
        readonly LinearLayout _strip;
        Tab _selected;

        public TabLayout(Context context)
            : this(context, null)
        {
        }

        public TabLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            _strip = new LinearLayout(context);
            AddView(_strip);
        }

        public event EventHandler<TabSelectedEventArgs> TabSelected;

        public int TabCount => _tabs.Count;

        public int SelectedTabPosition => _selected?.Position ?? -1;

        public Tab NewTab() => new Tab(new TabView(Context));

        public void AddTab(Tab tab) => AddTab(tab, _tabs.Count == 0);

        public void AddTab(Tab tab, bool setSelected)
        {
            tab.Position = _tabs.Count;
            _tabs.Add(tab);
            _strip.AddView(tab.View);
            if (setSelected)
            {
                SelectTab(tab);
            }
        }

        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

        public void RemoveAllTabs()
        {
            foreach (var tab in _tabs)
            {
                tab.Position = -1;
            }
            _tabs.Clear();
            _strip.RemoveAllViews();
            _selected = null;
        }

        /// <summary>
        /// Android raises a reselection callback when the current tab is selected again and an
        /// unselected callback for the old tab, but this stub raises neither; selecting the current
        /// tab does nothing.
        /// </summary>
        public void SelectTab(Tab tab)
        {
            if (tab == _selected)
            {
                return;
            }
            _selected = tab;
            if (tab != null)
            {
                TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
            }
        }

        public sealed class Tab : Java.Lang.Object
        {
            internal Tab(TabView view)
            {
                View = view;
            }

            public TabView View { get; }

            public int Position { get; internal set; } = -1;

            public Tab SetCustomView(View view)
            {
                View.RemoveAllViews();
                if (view != null)
                {
                    View.AddView(view);
                }
                return this;
            }
        }

        public sealed class TabView : LinearLayout
        {
            public TabView(Context context)
                : base(context)
            {
            }
        }

        public class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab)
            {
                Tab = tab;
            }

            public Tab Tab { get; }
        }
    }
}
