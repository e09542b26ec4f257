/*
 * Lays out a horizontal strip of tab views followed by an add-tab button. Assigning Tabs
 * subscribes to that collection's change events, and each change discards every tab view and
 * inflates a new one per tab. The new views are also kept in a side list that OnLayout walks.
 * OnMeasure fills the whole size offered by the parent and sizes the button exactly. It then gives
 * every tab the same width, the smaller of the configured tab width and an even share of the
 * remaining space. Tabs are placed left to right along the bottom edge, and the button sits after
 * them at the top.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Android.Core.Views.Layout
{
	[Register("dorvaLin.android.core.views.layout.TabStripView")]
	public sealed class TabStripView: ViewGroup
	{
		private static readonly int TabStripItemViewLayoutId = Resource.Layout.AppComponent_TabStripItem;

		/// <summary>
		/// Added once in the constructor and never removed, because RemoveAllTabs and MeasureTabs
		/// only act on TabStripItemView children.
		/// </summary>
		private readonly NavigationBarButtonView _addTabButton;

		// hack: We need to keep a separate list of views, since we can't access these through their parents (subject to syncronization issues).
		private readonly List<TabStripItemView> _tabStripItemViews = new List<TabStripItemView>();

		private ObservableCollection<ITab> _tabs;
		private bool _canAddTab;

		public TabStripView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			// inflate add tab button
			_addTabButton = (NavigationBarButtonView) LayoutInflater.From(context).Inflate(Resource.Layout.AppComponent_NavigationBarButton, this, false);
			AddView(_addTabButton);
			UpdateAddTabButtonVisibility();
		}

		public ObservableCollection<ITab> Tabs
		{
			get => _tabs;

			set
			{
				// Detaches from the old collection so its later changes no longer rebuild this
				// strip.
				if (_tabs != null)
				{
					_tabs.CollectionChanged -= TabsOnCollectionChanged;
				}

				_tabs = value;

				if (_tabs != null)
				{
					_tabs.CollectionChanged += TabsOnCollectionChanged;
				}

				// Runs even when value is null, which just removes all tab views.
				UpdateTabs();
			}
		}

		public bool CanAddTab
		{
			get => _canAddTab;

			set
			{
				if (_canAddTab == value)
				{
					return;
				}

				_canAddTab = value;
				UpdateAddTabButtonVisibility();
			}
		}

		public ICommandItem AddTabCommandItem
		{
			get => _addTabButton.DataContext;
			set
			{
				// The first assignment creates the button's bindings, and later ones only swap the
				// data context of the existing bindings.
				if (_addTabButton.BindingContext == null)
				{
					_addTabButton.SetBindings(value);
				}
				else
				{
					_addTabButton.DataContext = value;
				}
			}
		}

		public System.Windows.Input.ICommand SwitchToTabCommand { get; set; }

		public System.Windows.Input.ICommand CloseTabCommand { get; set; }

		private void TabsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
		{
			UpdateTabs();
		}

		private void UpdateTabs()
		{
			RemoveAllTabs();
			CreateTabs();
		}

		private void RemoveAllTabs()
		{
			_tabStripItemViews.Clear();

			// Walks backwards so removing by index does not shift children that are still to be
			// visited.
			for (var i = ChildCount - 1; i >= 0; i--)
			{
				var child = GetChildAt(i);
				var tabStripItemView = child as TabStripItemView;

				if (tabStripItemView == null)
				{
					continue;
				}

				// clear binding
				tabStripItemView.DataContext = null;

				RemoveViewAt(i);
			}
		}

		private void CreateTabs()
		{
			if (Tabs != null)
			{
				foreach (var tab in Tabs)
				{
					var tabStripItemView = CreateTabStripItemView();

					// bind to tab
					tabStripItemView.DataContext = tab;

					_tabStripItemViews.Add(tabStripItemView);

					// Zero-sized layout params are placeholders because real sizes come from
					// MeasureTabs; passing true skips a layout request per tab, and the single
					// RequestLayout below covers them all.
					AddViewInLayout(tabStripItemView, -1, new LayoutParams(0, 0), true);
				}
			}

			RequestLayout();
		}

		private TabStripItemView CreateTabStripItemView()
		{
			return (TabStripItemView) LayoutInflater.From(Context).Inflate(TabStripItemViewLayoutId, this, false);
		}

		private void UpdateAddTabButtonVisibility()
		{
			_addTabButton.Visibility = CanAddTab ? ViewStates.Visible : ViewStates.Gone;
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			var parentWidth = MeasureSpec.GetSize(widthMeasureSpec);
			var parentHeight = MeasureSpec.GetSize(heightMeasureSpec);

			// Uses the spec sizes whatever their mode, so the strip always takes the full space it
			// is offered.
			SetMeasuredDimension(parentWidth, parentHeight);

			MeasureAddTabButton();
			MeasureTabs(parentWidth, parentHeight);
		}

		private void MeasureAddTabButton()
		{
			var addTabButtonWidth = Context.ConvertPointsToPixels(Dimensions.TabStripAddTabButtonSize);
			var addTabButtonHeight = Context.GetPixelDimension(Resource.Attribute.NavigationBarHeight);

			_addTabButton.Measure(
				MeasureSpec.MakeMeasureSpec(addTabButtonWidth, MeasureSpecMode.Exactly),
				MeasureSpec.MakeMeasureSpec(addTabButtonHeight, MeasureSpecMode.Exactly));
		}

		private void MeasureTabs(int parentWidth, int parentHeight)
		{
			if (Tabs == null || !Tabs.Any())
			{
				return;
			}

			var availTabSpace = parentWidth;

			if (_addTabButton.Visibility == ViewStates.Visible)
			{
				// The addTabButton requires a fixed amount of space to layout, so we subtract from the available space for tabs.
				availTabSpace -= _addTabButton.MeasuredWidth;
				availTabSpace -= Context.ConvertPointsToPixels(Dimensions.TabStripSideMargin);
			}

			// Example: a width of 1000 px, a 100 px button and a 20 px margin leave 880 px, so
			// four tabs get 220 px each, or less if the converted TabWidth is smaller; integer
			// division drops any remainder.
			var tabWidth = Math.Min(Context.ConvertPointsToPixels(Dimensions.TabWidth), availTabSpace / Tabs.Count);
			var tabHeight = Context.ConvertPointsToPixels(Dimensions.TabHeight);

			// The cast filters out the add button, which MeasureAddTabButton has already measured.
			for (var i = 0; i < ChildCount; i++)
			{
				(GetChildAt(i) as TabStripItemView)?.Measure(
					MeasureSpec.MakeMeasureSpec(tabWidth, MeasureSpecMode.Exactly),
					MeasureSpec.MakeMeasureSpec(tabHeight, MeasureSpecMode.Exactly));
			}
		}

		protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
			// layout tabs
			var x = 0;
			// Bottom-aligns the tabs, so any height beyond the tab height is left above them.
			var y = MeasuredHeight - Context.ConvertPointsToPixels(Dimensions.TabHeight);

			foreach (var tabStripItemView in _tabStripItemViews)
			{
				tabStripItemView.Layout(x, y, x + tabStripItemView.MeasuredWidth, y + tabStripItemView.MeasuredHeight);

				x += tabStripItemView.MeasuredWidth;
			}

			// layout add tab button
			if (_addTabButton.Visibility == ViewStates.Visible)
			{
				// The button follows the last tab plus a margin rather than being pinned to the
				// right edge, and its top is at 0.
				x += Context.ConvertPointsToPixels(Dimensions.TabStripSideMargin);

				_addTabButton.Layout(x, 0, x + _addTabButton.MeasuredWidth, _addTabButton.MeasuredHeight);
			}
		}
	}
}
