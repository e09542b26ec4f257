/*
 * Shows a horizontal strip of tabs, one per part, inside a fixed-height bar. Setting Parts
 * rebuilds the tabs, and setting CurrentPart moves the selection to match it. Picking a tab sends
 * the matching part to SelectPartCommand. OnMeasure sums the natural tab widths, and when they
 * exceed the available width it narrows the tab strip to leave room for a button that runs
 * OpenPartSelectorCommand. Fading gradient views at the strip's edges show when tabs are scrolled
 * out of sight. Their visibility depends on that summed width and the last scroll offset. Event
 * handlers are attached only while the view is in a window.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using VelreRa.Extensions;
using Cirrious.CrossCore;
using Google.Android.Material.Tabs;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Parts;

namespace DorvaLin.Android.Core.Views.Widget.Layout.Parts
{
    public class PartSelectorView : ViewGroup
    {
        private readonly TabLayout _tabLayout;
        private readonly ImageButton _openPartSelectorButton;
        private readonly View _leftOverflowGradientView;
        private readonly View _rightOverflowGradientView;
        /// <summary>
        /// Sum of the tabs' measured widths from the last OnMeasure; feeds the right overflow
        /// check.
        /// </summary>
        private int _partItemsWidth;
        /// <summary>
        /// Last horizontal scroll position reported by the tab layout; it starts at 0 and is not
        /// reset when Parts changes.
        /// </summary>
        private int _scrollOffset;

        private System.Collections.Generic.IReadOnlyList<PartViewModel> _parts;
        private PartViewModel _currentPart;

        public ICommand OpenPartSelectorCommand { get; set; }

        public ICommand SelectPartCommand { get; set; }

        public System.Collections.Generic.IReadOnlyList<PartViewModel> Parts
        {
            get => _parts;
            set
            {
                _parts = value;
                // Rebuilds every tab on each assignment, even when the same list is assigned
                // again.
                OnPartsChanged();
            }
        }

        public PartViewModel CurrentPart
        {
            get => _currentPart;
            set
            {
                _currentPart = value;
                OnCurrentPartChanged();
            }
        }

        public PartSelectorView(Context context) : base(context)
        {
            // Passing this as the root attaches the inflated children to this view group, which
            // the FindViewById calls below rely on.
            Inflate(context, Resource.Layout.Widget_Layout_Parts_PartsSelector, this);

            SetBackgroundColor(Colors.PartSelectorBackgroundColor.ToAndroidColor());

            _tabLayout = FindViewById<TabLayout>(Resource.Id.PartSelectorTabLayout);
            _openPartSelectorButton = FindViewById<ImageButton>(Resource.Id.PartSelectorOpenPartSelectorButton);

            _leftOverflowGradientView = FindViewById<View>(Resource.Id.PartSelectorLeftOverflowGradient);
            _leftOverflowGradientView.Background = CreateGradientDrawable(GradientDrawable.Orientation.LeftRight);
            _rightOverflowGradientView = FindViewById<View>(Resource.Id.PartSelectorRightOverflowGradient);
            _rightOverflowGradientView.Background = CreateGradientDrawable(GradientDrawable.Orientation.RightLeft);
        }

        /// <summary>
        /// Fades from the opaque bar colour at the start edge to transparent, so tabs appear to
        /// fade out under the edge.
        /// </summary>
        private GradientDrawable CreateGradientDrawable(GradientDrawable.Orientation orientation)
        {
            return new GradientDrawable(orientation, new[]
            {
                Colors.PartSelectorBackgroundColor.ToAndroidColor().ToArgb(),
                global::Android.Graphics.Color.Transparent.ToArgb()
            });
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Clamps negative sizes to 0, e.g. when the total width is smaller than the minimum
            // touch area.
            int CreateExact(int size) => MeasureSpec.MakeMeasureSpec(Math.Max(0, size), MeasureSpecMode.Exactly);

            // With no width constraint the selector collapses to 0×0.
            if (MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified)
            {
                SetMeasuredDimension(0, 0);
                return;
            }

            // The parent's height spec is ignored; the bar always takes the fixed part-selector
            // height.
            var totalWidth = MeasureSpec.GetSize(widthMeasureSpec);

            var resizeHeight = Context.ConvertPointsToPixels(Dimensions.PartSelectorHeight);
            var minimumTouchAreaWidth = Context.ConvertPointsToPixels(Dimensions.MinimumTouchAreaSize);

            var heightSpec = CreateExact(resizeHeight);

            // This first pass uses the parent's width spec so each tab reports its natural width.
            _tabLayout.Measure(widthMeasureSpec, heightSpec);

            _partItemsWidth =
                Enumerable.Range(0, _tabLayout.TabCount)
                    .Select(index => _tabLayout.GetTabAt(index).View)
                    .Aggregate(0, (i, view) => i + view.MeasuredWidth);

            // Example: tabs of 120, 150 and 130 px sum to 400 in a 360 px bar, so the button is
            // shown; with a 48 px touch area the strip is re-measured at exactly 312 px.
            var showOpenPartSelectorButton = _partItemsWidth > totalWidth;

            // Invisible rather than Gone; OnLayout checks for Visible before placing the button.
            _openPartSelectorButton.Visibility = showOpenPartSelectorButton ? ViewStates.Visible : ViewStates.Invisible;

            if (showOpenPartSelectorButton)
            {
                _tabLayout.Measure(CreateExact(totalWidth - minimumTouchAreaWidth), heightSpec);
            }

            // The button is measured even when hidden, so its size is always ready.
            _openPartSelectorButton.Measure(CreateExact(minimumTouchAreaWidth), heightSpec);

            var scrollIndicatorWidth = Context.ConvertPointsToPixels(Dimensions.PartSelectorScrollIndicatorWidth);

            _leftOverflowGradientView.Measure(CreateExact(scrollIndicatorWidth), heightSpec);
            _rightOverflowGradientView.Measure(CreateExact(scrollIndicatorWidth), heightSpec);

            SetMeasuredDimension(totalWidth, resizeHeight);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // The tab strip sits at the left; the button, when visible, sits flush right in the
            // space the narrowed strip left free.
            _tabLayout.Layout(0, 0, _tabLayout.MeasuredWidth, _tabLayout.MeasuredHeight);

            if (_openPartSelectorButton.Visibility == ViewStates.Visible)
            {
                _openPartSelectorButton.Layout(MeasuredWidth - _openPartSelectorButton.MeasuredWidth, 0,
                    MeasuredWidth, _openPartSelectorButton.MeasuredHeight);
            }

            _leftOverflowGradientView.Layout(0, 0, _leftOverflowGradientView.MeasuredWidth,
                _leftOverflowGradientView.MeasuredHeight);
            // The right gradient is aligned to the tab strip's right edge, not the view's, so it
            // never covers the button.
            _rightOverflowGradientView.Layout(_tabLayout.MeasuredWidth - _rightOverflowGradientView.MeasuredWidth, 0,
                _tabLayout.MeasuredWidth, _rightOverflowGradientView.MeasuredHeight);

            // Re-evaluated here because layout can change the tab strip's width.
            UpdateScrollOverflowIndicatorVisibility();
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Subscribing on attach and unsubscribing on detach keeps one handler per event across
            // repeated attach and detach cycles.
            _tabLayout.TabSelected += OnTabSelected;
            _tabLayout.ScrollChange += OnTabLayoutScrollChanged;
            _openPartSelectorButton.Click += OnOpenPartSelectorButtonClicked;
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            _tabLayout.TabSelected -= OnTabSelected;
            _tabLayout.ScrollChange -= OnTabLayoutScrollChanged;
            _openPartSelectorButton.Click -= OnOpenPartSelectorButtonClicked;
        }

        private void OnTabLayoutScrollChanged(object sender, ScrollChangeEventArgs eventArgs)
        {
            _scrollOffset = eventArgs.ScrollX;
            UpdateScrollOverflowIndicatorVisibility();
        }

        private void UpdateScrollOverflowIndicatorVisibility()
        {
            var needsLeftScrollIndicator = _scrollOffset > 0;
            // Example: 400 px of tabs scrolled by 50 in a 312 px strip leaves 350 > 312, so the
            // right fade shows; at a scroll of 88 it is 312, which is not greater, so it hides.
            var needsRightScrollIndicator = _partItemsWidth - _scrollOffset > _tabLayout.Width;

            _leftOverflowGradientView.Visibility = needsLeftScrollIndicator ? ViewStates.Visible : ViewStates.Invisible;
            _rightOverflowGradientView.Visibility = needsRightScrollIndicator ? ViewStates.Visible : ViewStates.Invisible;
        }

        private void OnTabSelected(object sender, TabLayout.TabSelectedEventArgs eventArgs)
        {
            // Ignores selections that do not map to a current part, including any made while Parts
            // is null.
            if (eventArgs.Tab.Position < 0 || Parts == null || eventArgs.Tab.Position >= Parts.Count)
            {
                return;
            }

            SelectPartCommand?.Execute(Parts[eventArgs.Tab.Position]);
        }

        private void OnOpenPartSelectorButtonClicked(object sender, EventArgs e)
        {
            OpenPartSelectorCommand?.Execute(null);
        }

        private void OnPartsChanged()
        {
            // Tabs are cleared first, so a null Parts leaves an empty strip.
            _tabLayout.RemoveAllTabs();

            if (Parts == null)
            {
                return;
            }

            foreach (var part in Parts)
            {
                // Tabs are added unselected so that only one selection is made, after all tabs
                // exist.
                _tabLayout.AddTab(CreateTab(part), false);
            }

            // Selects the current part's tab, or the first tab when the current part is not in Parts.
            _tabLayout.SelectTab(_tabLayout.GetTabAt(Math.Max(0, Parts.IndexOf(CurrentPart))));
        }

        private void OnCurrentPartChanged()
        {
            // If there are no parts, currentPart != null is temporarly inconsistent state. Prevent updating the UI using it
            if (Parts == null || Parts.Count < 1 || CurrentPart == null)
            {
                return;
            }

            var index = Parts.IndexOf(CurrentPart);

            // Skips parts not in the list and tabs that are already selected, avoiding a redundant
            // selection.
            if (index < 0 || index == _tabLayout.SelectedTabPosition)
            {
                return;
            }

            _tabLayout.SelectTab(_tabLayout.GetTabAt(index));
        }

        private TabLayout.Tab CreateTab(PartViewModel part)
        {
            var tab = _tabLayout.NewTab();
            // Inflated without a parent, so the item view gets no layout parameters from a
            // container before it becomes the tab's custom view.
            var partItemView = (TextView) Inflate(Context, Resource.Layout.Widget_Layout_Parts_PartsSelectorItem, null);
            partItemView.Text = part.Caption;
            tab.SetCustomView(partItemView);
            return tab;
        }
    }
}
