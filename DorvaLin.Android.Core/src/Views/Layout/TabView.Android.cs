using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using System;
using System.Linq;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Widget;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Android.Core.Views.Layout
{
	/// <summary>
	/// Shows the current frame of one tab and slides between frames. It also keeps the loading
	/// indicator above the frame content.
	/// </summary>
	public sealed class TabView: RelativeLayout, IBindingOwnerView
	{
		private readonly IWidgetViewFactory _widgetViewFactory;
		private readonly ITab _tab;
		private readonly FrameLayout _tabFrame;
		private readonly RelativeLayout _tabStripBaselineView;

		private ProgressBarView _progressBarView;
		private bool _tabStripBaselineVisible;

		public TabView(Context context, IWidgetViewFactory widgetViewFactory, ITab tab) : base(context, null)
		{
			_widgetViewFactory = widgetViewFactory;
			_tab = tab;

			// inflate layout
			LayoutInflater.From(context).Inflate(Resource.Layout.AppComponent_Tab, this, true);

			_tabFrame = FindViewById<FrameLayout>(Resource.Id.tabFrame);
			_tabStripBaselineView = FindViewById<RelativeLayout>(Resource.Id.tabStripBaseline);

			CreateBindings();
		}

		private void CreateBindings()
		{
			BindingContext = new MvxBindingContext(_tab);

			var bindings = this.CreateBindingSet<TabView, ITab>();
			bindings.Bind(this).For(view => view.ProgressBar).To(tvm => tvm.ProgressBar).OneWay();
			bindings.Bind(this).For(view => view.TabStripBaselineVisible).To(tvm => tvm.TabStripBaselineVisible).OneWay();
			bindings.Bind(this).For(view => view.CurrentFrame).To(tvm => tvm.CurrentFrame).OneWay();
			bindings.Apply();
		}

		public IMvxBindingContext BindingContext { get; set; }

		public IFrame CurrentFrame
		{
			get => _tab.CurrentFrame;
			// The getter reads the tab directly. The setter is only used by the one-way binding,
			// and each call builds and shows a new frame view.
			set => DisplayFrame(value);
		}

		public bool TabStripBaselineVisible
		{
			get => _tabStripBaselineVisible;

			set
			{
				_tabStripBaselineVisible = value;
				UpdateTabStripBaselineStyle();
			}
		}

		public DorvaLin.Core.Framework.Layout.ProgressBar ProgressBar { get; set; }

		private void UpdateTabStripBaselineStyle()
		{
			UpdateTabStripLayout();
			UpdateProgressBarLayout();
			UpdateTabFrameLayout();
		}

		private void UpdateTabStripLayout()
		{
			_tabStripBaselineView.Visibility = TabStripBaselineVisible ? ViewStates.Visible : ViewStates.Gone;
		}

		/// <summary>
		/// The indicator is recreated on each change because its parent depends on the baseline. It
		/// sits inside the baseline view when that is shown, and otherwise at the top of this view.
		/// </summary>
		private void UpdateProgressBarLayout()
		{
			if (_progressBarView != null)
			{
				(_progressBarView.Parent as ViewGroup)?.RemoveView(_progressBarView);
				_progressBarView = null;
			}

			_progressBarView = new ProgressBarView(Context);

			var progressBarHeight = Context.ConvertPointsToPixels(Dimensions.LoadingIndicatorHeight);

			if (TabStripBaselineVisible)
			{
				// progressBarView is inside tabStripBaselineView
				var progressBarLayoutParams = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, progressBarHeight);
				progressBarLayoutParams.AddRule(LayoutRules.AlignParentLeft);
				progressBarLayoutParams.AddRule(LayoutRules.AlignParentRight);
				progressBarLayoutParams.AddRule(LayoutRules.AlignParentBottom);
				_tabStripBaselineView.AddView(_progressBarView, progressBarLayoutParams);
			}
			else
			{
				// attach progressBarView at the top of tabFrame
				var progressBarLayoutParams = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, progressBarHeight);
				progressBarLayoutParams.AddRule(LayoutRules.AlignParentLeft);
				progressBarLayoutParams.AddRule(LayoutRules.AlignParentRight);
				progressBarLayoutParams.AddRule(LayoutRules.AlignParentTop);
				AddView(_progressBarView, progressBarLayoutParams);
			}

			_progressBarView.DataContext = ProgressBar;
		}

		private void UpdateTabFrameLayout()
		{
			var layoutParams = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
			layoutParams.AddRule(LayoutRules.AlignParentLeft);
			layoutParams.AddRule(LayoutRules.AlignParentRight);
			layoutParams.AddRule(LayoutRules.AlignParentBottom);

			if (TabStripBaselineVisible)
			{
				// Keeps the frame content above the baseline strip so the two do not overlap.
				layoutParams.AddRule(LayoutRules.Above, Resource.Id.tabStripBaseline);
			}
			else
			{
				layoutParams.AddRule(LayoutRules.AlignParentTop);
			}

			_tabFrame.LayoutParameters = layoutParams;
		}

		private void DisplayFrame(IFrame frame)
		{
			var frameView = new FrameView(Context, _widgetViewFactory, frame);

			// Only forward-style navigation with a frame already shown is animated. Back
			// navigation, and the first frame shown, replace the content at once.
			if (_tabFrame.ChildCount > 0 && frame.DirectionHint != NavigationDirection.Backward)
			{
				// remove any other views lying around (left over from previous transition)
				for (var i = _tabFrame.ChildCount - 1; i > 0; i--)
				{
					var child = _tabFrame.GetChildAt(i);
					if (child != null)
						_tabFrame.RemoveView(child);
				}

				var existingView = _tabFrame.GetChildAt(0);

				InitializeTransition(existingView, frameView, frame.DirectionHint);
			}
			else // first frame or back navigation (non-animated)
			{
				_tabFrame.RemoveAllViews();
				_tabFrame.AddView(frameView);

				// move progress bar to front
				_progressBarView?.BringToFront();
			}

			this.Context.HideKeyboardOnMainWindow();
		}

		private void InitializeTransition(View existingView, FrameView newView, NavigationDirection direction)
		{
			// Backward: existing view should exit right (+1) and new view should enter from left (-1)
			// Forward: existing view should exit left (-1) and new view should enter from right (+1)
			var directionFactor = direction == NavigationDirection.Forward ? -1 : 1;
			var existViewWidth = existingView.MeasuredWidth;
			// The view is only translated after its measured width is read, so the distance
			// matches its last measured width.
			var existingViewEndPos = (existViewWidth + 1) * directionFactor;
			var newViewStartPos = ((existViewWidth + 1) * directionFactor) * -1;

			newView.SetX(newViewStartPos);

			// The progress bar has to be raised after each frame is added, otherwise the new frame
			// would cover it.
			_tabFrame.AddView(newView);

			// move progress bar to front
			_progressBarView?.BringToFront();

			// hack: we need to post this operation to occur after the new view has been measured and laid out
			// https://code.google.com/p/android/issues/detail?id=2304
			// http://stackoverflow.com/questions/3591784/getwidth-and-getheight-of-view-returns-0
			// http://developer.android.com/guide/practices/performance.html#non_lazy_inflation
			newView.Post(() => StartTransition(existingView, newView, existingViewEndPos));
		}

		/// <summary>
		/// The 300 ms duration must be the same on both views so they move as one strip.
		/// </summary>
		private void StartTransition(View existingView, FrameView newView, int existingViewEndPos)
		{
			// hack: In order for the animations to run smoothly inside a frame, we pause view changes inside frame.
			// The CrossUI framework will complain if we try to make binding changes while the framework is laying
			// out a view, and this causes noticable jank when animating.
			ViewChangeSynchronizer.PauseViewChanges();

			// animate existing view
			existingView.Animate()
				.SetDuration(300)
				.SetInterpolator(new DecelerateInterpolator())
				.TranslationX(existingViewEndPos)
				.WithLayer();

			// animate new view
			newView.Animate()
				.SetDuration(300)
				.SetInterpolator(new DecelerateInterpolator())
				.TranslationX(0)
				.WithLayer()
				.WithEndAction(new Java.Lang.Runnable(() =>
				{
					// post on queue - must run after binding system has updated its queue with view change pause event
					newView.Post(() =>
					{
						// resume view changes - updates binding system to ignore our view events, which are now bunk
						ViewChangeSynchronizer.ResumeViewChanges();

						// remove and clean up existing view
						// cannot use ListView recyclng here (container is a Frame)
						_tabFrame.RemoveView(existingView);
                        // Forces a collection after dropping the old frame view so its native
                        // resources are released soon after the transition.
                        System.GC.Collect();
					});
				}));
		}
	}
}
