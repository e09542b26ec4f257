/*
 * An abstract ViewGroup that puts a primary pane on the left and a secondary pane on the right,
 * with a toggle button on the secondary pane's left edge. Subclasses fill the two panes through
 * the protected setters. OnMeasure decides whether the secondary pane fits beside the primary pane
 * or must overlay it, and on the first measure picks whether it starts shown. OnSizeChanged
 * repeats that choice until the user clicks the toggle. SetSecondaryContentState slides the pane
 * and the toggle sideways, and it flips _secondaryContentShown, which OnMeasure reads to size the
 * primary pane, before a slide-out but after a slide-in.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using _Microsoft.Android.Resource.Designer;
using DorvaLin.Android.Core.Util;

namespace DorvaLin.Android.Core.Views.Custom {
	// Deliberately general-purpose split view implementation to keep branching minimal when implementing new classes
	public abstract class SplitView : ViewGroup {
		/// <summary>
		/// Children created in Setup and added in this order, so the toggle, added last, draws
		/// above both panes.
		/// </summary>
		private FrameLayout _primaryContentContainerView;
		private FrameLayout _secondaryContentContainerView;
		private ImageView _secondaryContentToggle;
		
		// Stores whether or not to display split content as overlayed
		private bool _showSecondaryContentAsOverlay;

		// Used to note when the toggle button has been explicitly clicked by the user
		private bool _secondaryContentToggledExplicitly;

		// Used to determine whether or not the secondary content is shown
		// Kept synchronized with UI state
		private bool _secondaryContentShown;

		private bool _secondaryContentEnabled;
		// Determines whether or not secondary content is enabled
		public bool SecondaryContentEnabled {
			get => _secondaryContentEnabled;
			// Equal values are ignored so no layout pass is forced; a new value takes effect in
			// the next OnMeasure, which sets visibility of the pane and toggle from it.
			set {
				if (_secondaryContentEnabled == value)
					return;

				_secondaryContentEnabled = value;
				RequestLayout();
			}
		}

		/// <summary>
		/// In points, converted to pixels in OnMeasure; if the width left beside the secondary pane
		/// is below this, the secondary pane becomes an overlay.
		/// </summary>
		private double _primaryContentMinWidth = 350;
		public double PrimaryContentMinWidth {
			get => _primaryContentMinWidth;
			set {
				if (_primaryContentMinWidth == value)
					return;

				_primaryContentMinWidth = value;
				RequestLayout();
			}
		}

		/// <summary>
		/// In points; the pane width is also capped at the available width minus the toggle width.
		/// </summary>
		private double _secondaryContentMaxWidth = 350;
		protected double SecondaryContentMaxWidth {
			get => _secondaryContentMaxWidth;
			set {
				if (_secondaryContentMaxWidth == value)
					return;

				_secondaryContentMaxWidth = value;
				RequestLayout();
			}
		}

		/// <summary>
		/// Milliseconds, passed to AnimatorSet.SetDuration for the slide.
		/// </summary>
		protected long AnimationDuration { get; set; } = 500L;

		#region Constructors

		protected SplitView (Context context) : base(context) {
			Setup(context);
		}

		protected SplitView (Context context, IAttributeSet attrs) : base(context, attrs) {
			Setup(context);
		}

		protected SplitView (Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) {
			Setup(context);
		}
		#endregion

		private void Setup (Context context) {
			_primaryContentContainerView = new FrameLayout(context);
			AddView(_primaryContentContainerView);
			_secondaryContentContainerView = new FrameLayout(context);
			_secondaryContentContainerView.SetBackgroundResource(Resource.Drawable.Custom_SplitView_SecondaryContent_Background);
			AddView(_secondaryContentContainerView);
			_secondaryContentToggle = new AppCompatImageButton(context);
			_secondaryContentToggle.SetBackgroundResource(Resource.Drawable.Custom_SplitView_SecondaryContentToggle_Background);
			_secondaryContentToggle.SetImageResource(Resource.Drawable.icon_arrow_blue_right);
			_secondaryContentToggle.SetScaleType(ImageView.ScaleType.Center);
			// Hidden until OnMeasure sees SecondaryContentEnabled.
			_secondaryContentToggle.Visibility = ViewStates.Gone;
			AddView(_secondaryContentToggle);
		}

		protected void SetPrimaryContentView (View view) {
			// Replaces any earlier content; the new child fills the container.
			_primaryContentContainerView.RemoveAllViews();
			_primaryContentContainerView.AddView(view, new FrameLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
		}

		protected void SetSecondaryContentView (View view) {
			_secondaryContentContainerView.RemoveAllViews();
			_secondaryContentContainerView.AddView(view, new FrameLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
		}

		protected override void OnAttachedToWindow () {
			base.OnAttachedToWindow();
			// Subscribed on attach and removed on detach, so the handler is registered once per
			// attachment.
			_secondaryContentToggle.Click += OnSecondaryContentToggleClicked;
		}

		protected override void OnDetachedFromWindow () {
			_secondaryContentToggle.Click -= OnSecondaryContentToggleClicked;
			base.OnDetachedFromWindow();
		}


		/// <summary>
		/// Show the secondary content. Does nothing if the secondary content is already shown.
		/// </summary>
		public void ShowSecondaryContent () {
			// Does not set _secondaryContentToggledExplicitly, so a later size change may still
			// close the pane automatically.
			if (_secondaryContentShown)
				return;

			SetSecondaryContentState(true);
		}

		private void OnSecondaryContentToggleClicked (object sender, EventArgs eventArgs) {
			// Never reset, so after the first click OnSizeChanged stops opening and closing the
			// pane by width.
			_secondaryContentToggledExplicitly = true;
			SetSecondaryContentState(!_secondaryContentShown);
		}

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec) {
			// Horizontal padding is removed whatever the width mode; height is built up from the
			// children.
			var width = MeasureSpec.GetSize(widthMeasureSpec) - PaddingLeft - PaddingRight;
			var height = 0;

			// Children get the parent's height limit less vertical padding with the same mode; an
			// Unspecified spec is passed on as is.
			if (MeasureSpec.GetMode(heightMeasureSpec) != MeasureSpecMode.Unspecified)
				heightMeasureSpec = MeasureSpec.MakeMeasureSpec(MeasureSpec.GetSize(heightMeasureSpec) - PaddingTop - PaddingBottom, MeasureSpec.GetMode(heightMeasureSpec));

			var visibility = (SecondaryContentEnabled ? ViewStates.Visible : ViewStates.Gone);

			_secondaryContentToggle.Visibility = visibility;
			_secondaryContentContainerView.Visibility = visibility;


			if (SecondaryContentEnabled) {
				// If the container has not measured before, calculate default shown state

				bool layoutDefaults = _secondaryContentContainerView.MeasuredWidth == 0;

				_secondaryContentToggle.Measure(MeasureSpec.MakeMeasureSpec(Context.ConvertPointsToPixels(DorvaLin.Core.Base.Resource.Dimensions.SplitViewToggleButtonWidth), MeasureSpecMode.Exactly),
											MeasureSpec.MakeMeasureSpec(Context.ConvertPointsToPixels(DorvaLin.Core.Base.Resource.Dimensions.SplitViewToggleButtonHeight), MeasureSpecMode.Exactly));

				// Example in pixels: width 1000, toggle 40, max 700 gives a pane of min(700, 960)
				// = 700.
				var measuredSecondaryContentWidth = Math.Min(Context.ConvertPointsToPixels(SecondaryContentMaxWidth), width - _secondaryContentToggle.MeasuredWidth);
				_secondaryContentContainerView.Measure(MeasureSpec.MakeMeasureSpec(measuredSecondaryContentWidth, MeasureSpecMode.Exactly), heightMeasureSpec);

				// Continuing the example, 1000 - 700 = 300 left; with a minimum of 350 the pane
				// overlays. The toggle width is not subtracted here.
				_showSecondaryContentAsOverlay = (width - measuredSecondaryContentWidth) < Context.ConvertPointsToPixels(PrimaryContentMinWidth);
				height = Math.Max(_secondaryContentContainerView.MeasuredHeight, height);

				if (layoutDefaults) {
					// First measure: shown when it docks beside the primary pane, hidden when it
					// would overlay.
					_secondaryContentShown = !_showSecondaryContentAsOverlay;
					_secondaryContentToggle.SetImageResource(_secondaryContentShown ? Resource.Drawable.icon_arrow_blue_right : Resource.Drawable.icon_arrow_blue_left);

					// A TranslationX equal to the pane width moves it fully past its laid-out
					// slot; the toggle moves the same distance so it stays on the pane's edge.
					var x = (_secondaryContentShown ? 0 : _secondaryContentContainerView.MeasuredWidth);
					_secondaryContentContainerView.TranslationX = x;
					_secondaryContentToggle.TranslationX = x;
				}
			}

			var primaryContentWidth = width;
			// Only a docked, shown pane takes width from the primary pane; hidden or overlaid, the
			// primary pane keeps the full width.
			if (SecondaryContentEnabled && !_showSecondaryContentAsOverlay && _secondaryContentShown)
				primaryContentWidth -= _secondaryContentContainerView.MeasuredWidth;

			_primaryContentContainerView.Measure(MeasureSpec.MakeMeasureSpec(primaryContentWidth, MeasureSpecMode.Exactly), heightMeasureSpec);
			height = Math.Max(_primaryContentContainerView.MeasuredHeight, height);

			// Adjust to larger (if possible) size to fill all height when all content has max height
			if (_primaryContentContainerView.MeasuredHeight != height)
				_primaryContentContainerView.Measure(MeasureSpec.MakeMeasureSpec(primaryContentWidth, MeasureSpecMode.Exactly),
												 MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));

			// The secondary pane is stretched to the common height the same way.
			if (SecondaryContentEnabled && _secondaryContentContainerView.MeasuredHeight != height)
				_secondaryContentContainerView.Measure(MeasureSpec.MakeMeasureSpec(_secondaryContentContainerView.MeasuredWidth, MeasureSpecMode.Exactly),
												   MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));

			// Padding removed earlier is added back to the reported size.
			SetMeasuredDimension(PaddingLeft + width + PaddingRight, PaddingTop + height + PaddingBottom);
		}

		protected override void OnLayout (bool changed, int left, int top, int right, int bottom) {
			// All views pinned to top inside padding
			_primaryContentContainerView.LayoutWithMeasuredSize(PaddingLeft, PaddingTop);

			if (SecondaryContentEnabled) {
				// The pane is always laid out at the right inside padding; being hidden is done
				// only through TranslationX.
				int secondaryContainerOffsetLeft = right - left - PaddingRight - _secondaryContentContainerView.MeasuredWidth;
				_secondaryContentContainerView.LayoutWithMeasuredSize(secondaryContainerOffsetLeft, PaddingTop);

				// The toggle sits just left of the pane, nudged right by one point less one pixel.
				var toggleOffsetLeft = secondaryContainerOffsetLeft - _secondaryContentToggle.MeasuredWidth + Context.ConvertPointsToPixels(1) - 1;
				// Centered on the full height, padding included.
				var toggleOffsetTop = (bottom - top - _secondaryContentToggle.MeasuredHeight) / 2;
				_secondaryContentToggle.LayoutWithMeasuredSize(toggleOffsetLeft, toggleOffsetTop);
			}
		}

		protected override void OnSizeChanged (int width, int height, int oldWidth, int oldHeight) {
			base.OnSizeChanged(width, height, oldWidth, oldHeight);

			// If not manually toggled, automatically open/close the secondary view based on the views width
			if (!_secondaryContentToggledExplicitly)
				SetSecondaryContentState(!_showSecondaryContentAsOverlay);
		}

		/// <summary>
		/// Set the state of the secondary content.
		/// </summary>
		/// <param name="open">If set to <c>true</c> open and show secondary content.</param>
		private void SetSecondaryContentState (bool open) {
			// The arrow shows the direction the next click will move the pane.
			if (_secondaryContentShown == open)
				return;

			_secondaryContentToggle.SetImageResource(open ? Resource.Drawable.icon_arrow_blue_right : Resource.Drawable.icon_arrow_blue_left);

			// Hide secondary content immediately (so that its hidden right after animations complete)
			if (!open) {
				// Clearing the flag first lets the primary pane widen at once while the secondary
				// pane slides out over it.
				_secondaryContentShown = false;
				RequestLayout();
			}

			// Create translation animation for things moving
			int position = (open ? 0 : _secondaryContentContainerView.Width);

			var set = new AnimatorSet();
			set.SetDuration(AnimationDuration);
			set.PlayTogether(ObjectAnimator.OfFloat(_secondaryContentContainerView, "translationX", position),
						   ObjectAnimator.OfFloat(_secondaryContentToggle, "translationX", position));
			EventHandler onAnimationEnd = null;
			onAnimationEnd = (sender, eventArgs) => {
				// Show now fully opened content immediately
				if (open) {
					// Set only after the slide-in, so the primary pane narrows once the pane has
					// arrived; during the animation the pane overlaps it.
					_secondaryContentShown = true;
					RequestLayout();
				}
				// The handler removes itself; it is declared as null first so the lambda can refer
				// to itself.
				set.AnimationEnd -= onAnimationEnd;
			};
			set.AnimationEnd += onAnimationEnd;
			set.Start();
		}
	}
}
