/*
 * Lays out a horizontal row of equally wide text tabs and tracks which one is selected. AddTab
 * inflates a tab view, adds it as a child and records its title; the first tab added becomes
 * selected. A click maps the tapped view to its child index and goes through SetSelectedTab.
 * SetSelectedTab checks the index, recolours every tab and raises SelectedTabChanged.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Controls.Standard;

namespace DorvaLin.Android.Core.Views.Controls.Standard
{
    public class TabSelectorControl : LinearLayout, ICrossTabSelectorControl
    {
        static readonly global::Android.Graphics.Color SelectedBackground = Colors.TabSelectorControlSelectedTabBackground.ToAndroidColor();
        static readonly global::Android.Graphics.Color UnselectedBackground = Colors.TabSelectorControlUnselectedTabBackground.ToAndroidColor();
        readonly List<string> _tabs = new List<string>();
        /// <summary>
        /// -1 means no tab is selected, which holds until the first tab is added.
        /// </summary>
        int _selectedTab = -1;
        /// <summary>
        /// Blocks reentry while a selection is being applied, including handlers of
        /// SelectedTabChanged that set SelectedTab and clicks that arrive in the meantime.
        /// </summary>
        bool _selectedTabChanging;

        #region ICrossControl implementation

        public bool Visible
        {
            get { return Visibility == ViewStates.Visible; }
            set { Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
        }

        #endregion

        #region ICrossTabSelectorControl

        public IReadOnlyList<string> Tabs => _tabs;
        public event EventHandler SelectedTabChanged;
        public int SelectedTab
        {
            get { return _selectedTab; }
            set { SetSelectedTab(value); }
        }

        #endregion

        public TabSelectorControl(Context context) : base(context)
        {
            Orientation = Orientation.Horizontal;
        }

        public void AddTab(string title)
        {
            var tab = (TextView)Inflate(Context, Resource.Layout.Control_TabSelector_Tab, null);
            tab.Text = title;
            tab.Click += OnTabSelected;
            // Width 0 with weight 1 makes all tabs share the row equally; the height is 48 points
            // converted to pixels.
            AddView(tab, new LinearLayout.LayoutParams(0, Context.ConvertPointsToPixels(48), 1));
            _tabs.Add(title);

            // After the first tab is added ChildCount is 1, so index 0 becomes selected; later
            // tabs leave the selection as it is.
            if (ChildCount == 1)
            {
                SetSelectedTab(0);
            }
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            for (int i = 0; i < ChildCount; i++)
            {
                GetChildAt(i).Click += OnTabSelected;
            }
        }

        protected override void OnDetachedFromWindow()
        {
            for (int i = 0; i < ChildCount; i++)
            {
                GetChildAt(i).Click -= OnTabSelected;
            }
            base.OnDetachedFromWindow();
        }

        void OnTabSelected(object sender, EventArgs eventArgs)
        {
            if (_selectedTabChanging)
            {
                return;
            }

            var view = sender as View;
            if (view == null)
            {
                return;
            }

            // A tab's index is its position among the children, which matches its position in Tabs
            // as long as children are added only through AddTab.
            SelectedTab = IndexOfChild(view);
        }

        void SetSelectedTab(int value)
        {
            // Out-of-range indexes, the index already selected and nested calls are ignored; for
            // example, with three tabs SelectedTab = 3 or -1 changes nothing and raises no event.
            if (_selectedTabChanging || value < 0 || value >= ChildCount || _selectedTab == value)
            {
                return;
            }

            try
            {
                _selectedTabChanging = true;

                _selectedTab = value;

                // _selectedTab has already been updated here, so UpdateTabs colours the new tab as
                // selected and all others as unselected.
                UpdateTabs();
                RaiseSelectedTabChanged();
            }
            finally
            {
                _selectedTabChanging = false;
            }
        }

        void UpdateTabs()
        {
            for (var tab = 0; tab < ChildCount; ++tab)
            {
                GetChildAt(tab).SetBackgroundColor(tab == SelectedTab ? SelectedBackground : UnselectedBackground);
            }
        }

        void RaiseSelectedTabChanged()
        {
            SelectedTabChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
