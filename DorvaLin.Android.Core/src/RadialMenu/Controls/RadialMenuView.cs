/*
 * Shows a circular menu of items around a touch point on top of the window and lets the user pick
 * one by dragging or tapping. The host forwards window touches to OnWindowTouchEventIntercepted,
 * which records the last touch-down point, and then calls Show. Show places the ring at that
 * point, builds one section view per item and picks a touch handler for the display behaviour.
 * OnTouchEvent sends later touches to that handler, which maps points to sections, moves the
 * selection arc and, on release, calls Hide, which runs the item's click listener after the
 * closing animation. The setters write static RadialMenuParameters values shared by every
 * instance, the diameter is static too and must be set before Show, and _inAnimation blocks Show,
 * Hide and selection while an animation runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Java.Lang;
using DorvaLin.Android.Core.Util;
using Object = Java.Lang.Object;

namespace DorvaLin.Android.Core.RadialMenu.Controls
{
	
	public class RadialMenuView : RelativeLayout
	{
        /// <summary>
        /// These two constants are used both as alpha values and as the 0 and 1 endpoints of the
        /// scale animations in AnimateIn and Hide.
        /// </summary>
        private const float FULLY_VISIBLE_ALPHA = 1f;
        private const float INVISIBLE_ALPHA = 0f;

        /// <summary>
        /// The diameter in pixels is static, so it is shared by every instance, and -1 means it is
        /// not set yet. Show does nothing until SetSize has set it, and Setup calls SetupViews at
        /// once if an earlier SetSize on any instance already set it.
        /// </summary>
        private static float _diameter = -1;

        private RelativeLayout _radialLayoutView;
        private RelativeLayout _sectionLayoutView;
        private RadialMenuInnerCircleView _innerCircleView;
        private RadialMenuOuterRingView _outerRingView;
        private RadialMenuSelectionArcView _selectionArcView;
        private RadialMenuCenterView _centerView;
        private ImageView _centerImageBackgroundView;
        private ImageView _centerImageBorderView;
        /// <summary>
        /// The point given to Show, in window coordinates. Hide uses it to slide the ring back, and
        /// CalculateFinalPosition uses it to measure how far the ring overflows the screen.
        /// </summary>
        private float _centerX;
        private float _centerY;
        /// <summary>
        /// Visual section index (0 is the top section) that the selection arc currently marks, or
        /// -1 when none is marked. It is not offset by _firstMenuItemIndex.
        /// </summary>
        private int _currentlySelectedItem = -1;
        /// <summary>
        /// Offset between visual sections and list positions: item index = section index + this
        /// value, minus NumberOfSections once if the sum reaches it. Example: 8 sections, offset 3,
        /// section 6 gives 9, which wraps to item 1.
        /// </summary>
        private int _firstMenuItemIndex;
        /// <summary>
        /// True from the start of Show or Hide until its last animation callback, and during the
        /// NoMove snap-back. While it is set, Show and Hide return early and SelectItem ignores new
        /// sections.
        /// </summary>
        private bool _inAnimation;
        /// <summary>
        /// Section views keyed 0..n-1 in the same order as the item list. They are rebuilt on each
        /// Show, and only the first NumberOfSections items get one.
        /// </summary>
        private Dictionary<int, RadialMenuSectionLayout> _sectionIcons;
        /// <summary>
        /// In SemiAutoMove, the first Move event animates the ring over 100 ms and later Move
        /// events set the translation directly. The listener factory resets this flag on each Show.
        /// </summary>
        private bool _semiAutoMoveFirst = true;
        /// <summary>
        /// Window coordinates of the last touch-down recorded by OnWindowTouchEventIntercepted. The
        /// Show overload without a point uses them, so they stay (0,0) if nothing has been
        /// recorded.
        /// </summary>
        private float[] _lastTouchLocation = new float[2];
        /// <summary>
        /// Reused buffer for GetLocationInWindow, so recording each touch-down does not allocate.
        /// </summary>
        private int[] _touchLocation = new int[2];
        private List<RadialMenuItem> _items;
        /// <summary>
        /// The screen size is read at each Show from this view, or from its parent, and is used to
        /// clamp the ring inside the screen.
        /// </summary>
        private int _screenHeight;
        private int _screenWidth;
        private int _statusBarHeight;

	    /// <summary>
	    /// The handler chosen by Show for the current display behaviour. Hide clears it, so touches
	    /// during and after the closing animation reach no handler.
	    /// </summary>
	    private OnTouchListener _menuTouchListener;

	    /// <summary>
	    /// AutoMove slides the ring inside the screen as it opens. NoMove keeps it at the touch
	    /// point and slides it inside only after a release that selects nothing. SemiAutoMove moves
	    /// it opposite to the finger by up to a quarter of the diameter.
	    /// </summary>
	    public enum RadialMenuDisplayBehaviour { AutoMove, NoMove, SemiAutoMove }
	    public event EventHandler WillAppear;
	    public event EventHandler DidAppear;
	    /// <summary>
	    /// The disappear events carry the chosen item, or null when the menu closed without a
	    /// choice.
	    /// </summary>
	    public event EventHandler<RadialMenuItem> WillDisappear;
	    public event EventHandler<RadialMenuItem> DidDisappear;

        /// <summary>
        /// Shared easing for the open, close and move animations. The decelerating one maps the
        /// SemiAutoMove drag distance to an offset that grows quickly at first and then levels off.
        /// </summary>
        private readonly IInterpolator _interpolator = new AccelerateDecelerateInterpolator();
	    private readonly DecelerateInterpolator _moveInterpolator = new DecelerateInterpolator();

		/// <summary>
		/// Every constructor goes through Setup, so the child views are looked up once, whichever
		/// way the view is created.
		/// </summary>
		public RadialMenuView(Context context) : base(context)
		{
		    Setup();
		}

		public RadialMenuView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
            Setup();
        }

		public RadialMenuView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
            Setup();
        }

        private void Setup()
        {
            // Inflates the RadialMenu layout into this view, so the FindViewById lookups below
            // depend on the ids in that layout.
            Inflate(Context, Resource.Layout.RadialMenu, this);
            _radialLayoutView = FindViewById<RelativeLayout>(Resource.Id.radialmenu_radial_layout);
            _sectionLayoutView = FindViewById<RelativeLayout>(Resource.Id.radialmenu_sections_layout);
            _centerView = FindViewById<RadialMenuCenterView>(Resource.Id.radialmenu_center_image);
            _centerImageBorderView = FindViewById<ImageView>(Resource.Id.radialmenu_center_image_border);
            _centerImageBackgroundView = FindViewById<ImageView>(Resource.Id.radialmenu_center_image_bg);
            _selectionArcView = FindViewById<RadialMenuSelectionArcView>(Resource.Id.radialmenu_selection_arc);
            _outerRingView = FindViewById<RadialMenuOuterRingView>(Resource.Id.radialmenu_outer_ring);
            _innerCircleView = FindViewById<RadialMenuInnerCircleView>(Resource.Id.radialmenu_inner_circle);

            // Focusable and clickable so that this view receives the touch stream that
            // OnTouchEvent passes to the current handler.
            Focusable = true;
            Clickable = true;

            // The view starts Gone, and Visible reads this state. AnimateIn is the only place in
            // the code shown here that makes it Visible.
            Visibility = ViewStates.Gone;
            _statusBarHeight = 0;
            // Looks up the platform status bar height. GetIdentifier returns 0 when the resource
            // is missing, and then the height stays 0.
            int resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (resourceId > 0)
            {
                _statusBarHeight = Resources.GetDimensionPixelSize(resourceId);
            }

            if (_diameter >= 0)
            {
                SetupViews();
            }
		}

        /// <summary>
        /// Only 3 to 20 sections are accepted; any other value is ignored without notice. The value
        /// is static and affects every menu.
        /// </summary>
        public void SetNumberOfSections(int numberOfSections)
        {
            if (numberOfSections >= 3 && numberOfSections <= 20)
            {
                RadialMenuParameters.NumberOfSections = numberOfSections;
            }
        }

        /// <summary>
        /// The color array is accepted only when its length equals the current section count, so
        /// call SetNumberOfSections first. A null array throws on the Length read.
        /// </summary>
        public void SetSectionColors(Color[] colors)
        {
            if (colors.Length == RadialMenuParameters.NumberOfSections)
            {
                RadialMenuParameters.SectionColors = colors;
            }
        }

	    /// <summary>
	    /// The margin is the gap in pixels that CalculateFinalPosition keeps between the ring and
	    /// the screen edges when it moves the ring inside.
	    /// </summary>
	    public void SetMargin(int margin)
	    {
	        RadialMenuParameters.RadialMenuMargin = margin;
	    }

        public void SetEmptySectionColor(Color color)
        {
            RadialMenuParameters.EmptySectionColor = color;
        }

        public void SetDisabledSectionColor(Color color)
        {
            RadialMenuParameters.DisabledSectionColor = color;
        }

        public void SetInnerCircleBackgroundColor(Color color)
        {
            RadialMenuParameters.InnerCircleBackgroundColor = color;
        }

        public void SetInnerCircleLineColor(Color color)
        {
            RadialMenuParameters.LineColor = color;
        }

        /// <summary>
        /// Values outside 0..1 are ignored. The stored alpha is applied to disabled sections at the
        /// end of AnimateIn and by SetItemEnabled.
        /// </summary>
        public void SetDisabledMenuItemAlpha(float alpha)
        {
            if (alpha >= 0f && alpha <= FULLY_VISIBLE_ALPHA)
            {
                RadialMenuParameters.DisabledMenuItemAlpha = alpha;
            }
        }

        /// <summary>
        /// Like the other size factors below, this is a fraction of the diameter limited to 0..1,
        /// and an out-of-range value is ignored without notice.
        /// </summary>
        public void SetOuterRingSize(float sizeFactor)
        {
            if (sizeFactor >= 0 && sizeFactor <= 1f)
            {
                RadialMenuParameters.OuterRingSize = sizeFactor;
            }
        }

        public void SetInnerButtonSize(float sizeFactor)
        {
            if (sizeFactor >= 0 && sizeFactor <= 1f)
            {
                RadialMenuParameters.InnerSectionSize = sizeFactor;
            }
        }

        public void SetSelectorPaddingSize(float sizeFactor)
        {
            if (sizeFactor >= 0 && sizeFactor <= 1f)
            {
                RadialMenuParameters.SelectorPadding = sizeFactor;
            }
        }

        public void SetSelectorSize(float sizeFactor)
        {
            if (sizeFactor >= 0 && sizeFactor <= 1f)
            {
                RadialMenuParameters.SelectorSize = sizeFactor;
            }
        }

        /// <summary>
        /// The only factor with a wider range: 0 to 10 is accepted.
        /// </summary>
        public void SetMaxTextSizeFactor(float sizeFactor)
        {
	        if (sizeFactor >= 0 && sizeFactor <= 10f)
	        {
	            RadialMenuParameters.MaxTextSizeFactor = sizeFactor;
	        }
        }

        public void SetIconSize(float sizeFactor)
        {
            if (sizeFactor >= 0 && sizeFactor <= 1f)
            {
                RadialMenuParameters.IconSizeFactor = sizeFactor;
            }
        }

        public void SetIconTextSize(float sizeFactor)
        {
            if (sizeFactor >= 0 && sizeFactor <= 1f)
            {
                RadialMenuParameters.IconTextSizeFactor = sizeFactor;
            }
        }

        /// <summary>
        /// Converts dp to pixels with the display density. For example, 300 dp at density 2.0 gives
        /// 600 px. The new size is applied to the child views immediately, and because _diameter is
        /// static, instances created later use it too.
        /// </summary>
        public void SetSize(int diameterDp)
        {
            _diameter = TypedValue.ApplyDimension(ComplexUnitType.Dip, diameterDp, Resources.DisplayMetrics);
            SetupViews();
        }

        public bool Visible => Visibility == ViewStates.Visible;

        /// <summary>
        /// Opens at the last touch-down recorded by OnWindowTouchEventIntercepted, so the host must
        /// forward window touches for this overload to place the menu under the finger.
        /// </summary>
        public void Show(List<RadialMenuItem> menuItems, int firstMenuItemIndex, Drawable centerImage, RadialMenuDisplayBehaviour displayBehaviour = RadialMenuDisplayBehaviour.AutoMove)
        {
            Show(menuItems, firstMenuItemIndex, centerImage, _lastTouchLocation[0], _lastTouchLocation[1], displayBehaviour);
        }

        public void Show(List<RadialMenuItem> menuItems, int firstMenuItemIndex, Drawable centerImage, float pointX, float pointY, RadialMenuDisplayBehaviour displayBehaviour)
        {
            // A second Show is ignored while the menu is opening, closing or open, and Show is
            // ignored entirely until a diameter is set.
            if (_inAnimation || Visible || _diameter < 0)
            {
                return;
            }

            // The arc stays transparent until SelectItem gives it the color of a hovered item.
            _selectionArcView.Color = Color.Transparent;
            _inAnimation = true;

            // This view reports 0 before its first layout, so the parent's size is used in that
            // case. If there is no parent the size stays 0.
            _screenWidth = Width;
            _screenHeight = Height;

            if (_screenWidth == 0 || _screenHeight == 0)
            {
                View parent = Parent as View;
                if (parent != null)
                {
                    _screenWidth = parent.Width;
                    _screenHeight = parent.Height;
                }
            }

            _centerView.Drawable = centerImage;
            _centerX = pointX;
            _centerY = pointY;
            // Moves the ring's top-left corner so that its center falls on the point, with the
            // status bar height taken off Y. Example: point (500,800), diameter 600, status bar 50
            // gives a translation of (200,450).
            _radialLayoutView.TranslationX = pointX - _diameter / 2;
            _radialLayoutView.TranslationY = pointY - _diameter / 2 - _statusBarHeight;
            // Rebuilds the section views for the new items. This sets the view Gone again, and
            // AnimateIn makes it Visible.
            SetupItemViews(menuItems, firstMenuItemIndex);
            WillAppear?.Invoke(this, EventArgs.Empty);

            switch (displayBehaviour)
            {
                case RadialMenuDisplayBehaviour.NoMove:
                    _menuTouchListener = CreateOnTouchListenerForNoMove();
                    break;
                case RadialMenuDisplayBehaviour.SemiAutoMove:
                    // SemiAutoMove receives the ring's top-left without the status bar offset and
                    // the touch point as the origin it measures drags from.
                    _menuTouchListener = CreateOnTouchListenerForSemiAutoMove(pointX - _diameter / 2, pointY - _diameter / 2, pointX, pointY);
                    break;
                default:
                    _menuTouchListener = CreateOnTouchListenerForAutoMove();
                    break;
            }

            // The listener is set before the animation starts, but every handler checks
            // _inAnimation, so selection waits until AnimateIn finishes.
            AnimateIn(displayBehaviour);
        }

        public void Hide()
        {
            // Closes without a chosen item, so no click listener runs and the disappear events
            // carry null.
            Hide(null);
        }

        public void Hide(RadialMenuItem menuitem)
        {
            // Hide is ignored while an animation runs or when the menu is already hidden, so
            // repeated calls from touch handlers are harmless.
            if (_inAnimation || !Visible)
            {
                return;
            }

            // The click listener is captured now but run only at the very end, after the view is
            // Gone and DidDisappear has been raised.
            var clickListener = menuitem?.ClickListener;
            WillDisappear?.Invoke(this, menuitem);
            _menuTouchListener = null;
            _inAnimation = true;

            // Phase one fades every section's text over half of TextFadeInAnimationDuration, and
            // its icon and the selection arc over the full duration.
            AnimatorSet set = new AnimatorSet();
            for (int i = 0; i < _sectionIcons.Count; i++)
            {
                set.Play(ObjectAnimator.OfFloat(_sectionIcons[i].TextView, "alpha", INVISIBLE_ALPHA)?.SetDuration(RadialMenuParameters.TextFadeInAnimationDuration / 2));
                set.Play(ObjectAnimator.OfFloat(_sectionIcons[i].ImageView, "alpha", INVISIBLE_ALPHA)?.SetDuration(RadialMenuParameters.TextFadeInAnimationDuration));
            }
            set.Play(ObjectAnimator.OfFloat(_selectionArcView, "alpha", INVISIBLE_ALPHA)?.SetDuration(RadialMenuParameters.TextFadeInAnimationDuration));
            // The second callback passed to AnimatorListener starts phase two, which runs the
            // collapse, the counter-rotation and the slide back together.
            set.AddListener(new AnimatorListener(null, _ =>
            {
                // Listeners are removed first so this callback cannot run a second time for the
                // same set.
                set.RemoveAllListeners();

                AnimatorSet outerCycleAnimation = new AnimatorSet();
                // The outer ring shrinks from scale 1 to 0 over two thirds of
                // FadeInAnimationDuration, and its alpha is then set to 0 so it stays hidden.
                outerCycleAnimation.SetDuration((long) (RadialMenuParameters.FadeInAnimationDuration * (2f / 3)));
                outerCycleAnimation.SetInterpolator(_interpolator);
                outerCycleAnimation.Play(ObjectAnimator.OfFloat(_outerRingView, "scaleX", FULLY_VISIBLE_ALPHA, INVISIBLE_ALPHA))?.With(ObjectAnimator.OfFloat(_outerRingView, "scaleY", FULLY_VISIBLE_ALPHA, INVISIBLE_ALPHA));
                outerCycleAnimation.AddListener(new AnimatorListener(null, _ =>
                {
                    outerCycleAnimation.RemoveAllListeners();
                    _outerRingView.Alpha = INVISIBLE_ALPHA;
                }));

                // Starting after a delay of one third and running for two thirds, the inner circle
                // collapse ends together with the full-length rotation. For example, 300 ms gives
                // a 100 ms delay and 200 ms of collapse. The alpha keyframes 1, 1, 0 keep the
                // circle and center images opaque for the first half before they fade.
                AnimatorSet innerCycleAnimation = new AnimatorSet();
                innerCycleAnimation.SetDuration((long) (RadialMenuParameters.FadeInAnimationDuration * (2f / 3)));
                innerCycleAnimation.StartDelay = (long) (RadialMenuParameters.FadeInAnimationDuration * (1f / 3));
                innerCycleAnimation.SetInterpolator(_interpolator);
                innerCycleAnimation.Play(ObjectAnimator.OfFloat(_innerCircleView, "scaleX", FULLY_VISIBLE_ALPHA, INVISIBLE_ALPHA))?.With(ObjectAnimator.OfFloat(_innerCircleView, "scaleY",FULLY_VISIBLE_ALPHA, INVISIBLE_ALPHA))?.With(ObjectAnimator.OfFloat(_innerCircleView, "alpha", FULLY_VISIBLE_ALPHA, FULLY_VISIBLE_ALPHA, INVISIBLE_ALPHA))?.With(ObjectAnimator.OfFloat(_centerView, "alpha", FULLY_VISIBLE_ALPHA, FULLY_VISIBLE_ALPHA, INVISIBLE_ALPHA))?.With(ObjectAnimator.OfFloat(_centerImageBorderView, "alpha", FULLY_VISIBLE_ALPHA, FULLY_VISIBLE_ALPHA, INVISIBLE_ALPHA))?.With(ObjectAnimator.OfFloat(_centerImageBackgroundView, "alpha", FULLY_VISIBLE_ALPHA, FULLY_VISIBLE_ALPHA, INVISIBLE_ALPHA));

                // Reverses the opening: both rings turn from 0 to -135 degrees, and the ring
                // slides back to the spot centred on the original touch point, undoing any
                // AutoMove or snap-back shift.
                AnimatorSet rotation = new AnimatorSet();
                rotation.SetDuration(RadialMenuParameters.FadeInAnimationDuration);
                rotation.SetInterpolator(_interpolator);
                rotation.Play(ObjectAnimator.OfFloat(_outerRingView, "rotation", 0, -135))?.With(ObjectAnimator.OfFloat(_innerCircleView, "rotation", 0, -135))?.With(ObjectAnimator.OfFloat(_radialLayoutView, "translationX", _centerX - _diameter / 2))?.With(ObjectAnimator.OfFloat(_radialLayoutView, "translationY", _centerY - (_diameter / 2) - _statusBarHeight));
                // Final cleanup hides everything and clears _inAnimation before raising
                // DidDisappear and calling the item's listener, so either of them may call Show
                // again right away.
                rotation.AddListener(new AnimatorListener(null, _ =>
                {
                    rotation.RemoveAllListeners();
                    _outerRingView.Alpha = INVISIBLE_ALPHA;
                    _centerImageBorderView.Alpha = INVISIBLE_ALPHA;
                    _centerImageBackgroundView.Alpha = INVISIBLE_ALPHA;
                    _centerView.Alpha = INVISIBLE_ALPHA;
                    Visibility = ViewStates.Gone;
                    _inAnimation = false;

                    DidDisappear?.Invoke(this, menuitem);

                    clickListener?.OnMenuItemClick();
                }));
                // All three start together, and the inner collapse waits for its own start delay.
                rotation.Start();
                outerCycleAnimation.Start();
                innerCycleAnimation.Start();
            }));
            set.Start();

        }

	    /// <summary>
	    /// NoMove: touch-down and drag only move the highlight. On release, an item under the
	    /// finger is handled, and otherwise the ring slides inside the screen without closing.
	    /// </summary>
	    private OnTouchListener CreateOnTouchListenerForNoMove()
	    {
	        return new OnTouchListener((view, motionEvent)=>
	        {
	            switch (motionEvent.Action)
	            {
	                case MotionEventActions.Down:
	                    SelectItem(FindItemIndexAtPosition(GetEventWindowCoordinates(view, motionEvent)));
	                    break;
	                case MotionEventActions.Move:
	                    SelectItem(FindItemIndexAtPosition(GetEventWindowCoordinates(view, motionEvent)));
	                    break;
	                case MotionEventActions.Up:
	                    int index = FindItemIndexAtPosition(GetEventWindowCoordinates(view, motionEvent));
	                    // The highlight is cleared before the release is handled, whatever the
	                    // outcome.
	                    SelectItem(-1);
	                    if (IsValidItemIndex(index) && !_inAnimation)
	                    {
	                        // Converts the visual section to a list position. For example, with 8
	                        // sections and an offset of 5, section 4 gives 9, which wraps to 1.
	                        int realIndex = index + _firstMenuItemIndex;
	                        if (realIndex >= RadialMenuParameters.NumberOfSections)
	                        {
	                            realIndex -= RadialMenuParameters.NumberOfSections;
	                        }
	                        RadialMenuItem item = _items[realIndex];
	                        // A disabled item shows its hint and leaves the menu open. An item
	                        // with a listener closes the menu and runs the listener afterwards.
	                        // Any other item just closes the menu.
	                        if (item != null && !item.Enabled)
	                        {
		                        ShowToastMessage(item.DisabledHintMessage);
	                        }
	                        else if (item != null && item.ClickListener != null)
	                        {
	                            Hide(item);
	                        }
	                        else
	                        {
	                            Hide();
	                        }
	                    }
	                    else
	                    {
	                        // Set before the snap-back so that selections and releases are ignored
	                        // until its listener clears the flag.
	                        _inAnimation = true;
	                        AnimatorSet translation = new AnimatorSet();
	                        // A null point means the ring already fits, and then the set is
	                        // started with no animations in it.
	                        Point point = CalculateFinalPosition();
	                        if (point != null)
	                        {
	                            translation.Play(ObjectAnimator.OfFloat(_radialLayoutView, "translationX", point.X))?.With(ObjectAnimator.OfFloat(_radialLayoutView, "translationY", point.Y));
	                        }
	                        translation.SetDuration(RadialMenuParameters.FadeInAnimationDuration);
	                        translation.SetInterpolator(_interpolator);
	                        translation.AddListener(new AnimatorListener(null, animator =>
	                                                                                      {
	                                                                                          translation.RemoveAllListeners();
	                                                                                          _inAnimation = false;
	                                                                                      }));
	                        translation.Start();
	                    }
	                    break;
	            }
	            // OnTouchEvent ignores this return value and always returns true itself.
	            return true;
	        });
	    }

	    /// <summary>
	    /// SemiAutoMove: while dragging, the ring moves opposite to the finger's offset from the
	    /// touch point, by at most a quarter of the diameter. The release works as in NoMove.
	    /// </summary>
	    private OnTouchListener CreateOnTouchListenerForSemiAutoMove(float origX, float origY, float x, float y)
	    {
            // The soft-button bar height is taken off the width only when the context is an
            // Activity. Otherwise it stays 0.
            int softButtonsBarHeight = 0;
            Activity activity = Context as Activity;
            if (activity != null)
            {
                softButtonsBarHeight = CalculateSoftButtonsBarHeight(activity);
            }

            // The drag distance that gives the largest shift is the smallest distance from the
            // touch point to a screen edge, but at least 100 px. Example: a touch at (150,900) on
            // a 1080x1920 screen with no bar gives 150.
            float min = new[] { x, y, _screenHeight - y, _screenWidth - softButtonsBarHeight - x }.Prepend(float.MaxValue).Min();
	        float maxMoveValue = System.Math.Max(min, 100);
	        _semiAutoMoveFirst = true;

	        return new OnTouchListener((view, motionEvent)=>
                                       {
                                           switch (motionEvent.Action)
                                           {
                                               case MotionEventActions.Down:
                                                   SelectItem(FindItemIndexAtPosition(GetEventWindowCoordinates(view, motionEvent)));
                                                   return true;
                                               case MotionEventActions.Move:
                                                   // The sign is flipped so the ring moves away from
                                                   // the direction the finger moves. Both offsets are
                                                   // then clamped to plus or minus maxMoveValue.
                                                   float diffX = -1 * (motionEvent.GetX() - x);
                                                   float diffY = -1 * (motionEvent.GetY() - y);
                                                   float distance = _diameter / 4;
                                                   if (diffX > maxMoveValue)
                                                   {
                                                       diffX = maxMoveValue;
                                                   }
                                                   else if (diffX < -maxMoveValue)
                                                   {
                                                       diffX = -maxMoveValue;
                                                   }
                                                   if (diffY > maxMoveValue)
                                                   {
                                                       diffY = maxMoveValue;
                                                   }
                                                   else if (diffY < -maxMoveValue)
                                                   {
                                                       diffY = -maxMoveValue;
                                                   }
                                                   // Example: maxMoveValue 150, offset 75, diameter
                                                   // 600. The ratio 0.5 is eased to 1-(1-0.5)^2 = 0.75,
                                                   // and 0.75 times 150 (a quarter of the diameter)
                                                   // shifts the ring by 112.5 px.
                                                   float newX = _moveInterpolator.GetInterpolation(System.Math.Abs(diffX) / maxMoveValue) * distance * System.Math.Sign(diffX);
                                                   float newY = _moveInterpolator.GetInterpolation(System.Math.Abs(diffY) / maxMoveValue) * distance * System.Math.Sign(diffY);
                                                   if (_semiAutoMoveFirst)
                                                   {
                                                       _semiAutoMoveFirst = false;
                                                       AnimatorSet translation = new AnimatorSet();
                                                       translation.Play(ObjectAnimator.OfFloat(_radialLayoutView, "translationX", origX + newX))?.With(ObjectAnimator.OfFloat(_radialLayoutView, "translationY", origY + newY));
                                                       translation.SetDuration(100);
                                                       translation.SetInterpolator(_interpolator);
                                                       translation.Start();
                                                   }
                                                   else
                                                   {
                                                       _radialLayoutView.TranslationX = origX + newX;
                                                       _radialLayoutView.TranslationY = origY + newY;
                                                   }
                                                   // The section is looked up after the move, because
                                                   // FindItemIndexAtPosition measures from the ring's
                                                   // current position on screen.
                                                   SelectItem(FindItemIndexAtPosition(GetEventWindowCoordinates(view, motionEvent)));
                                                   break;
                                               case MotionEventActions.Up:
                                                   int index = FindItemIndexAtPosition(GetEventWindowCoordinates(view, motionEvent));
                                                   SelectItem(-1);
                                                   if (IsValidItemIndex(index) && !_inAnimation)
                                                   {
                                                       int realIndex = index + _firstMenuItemIndex;
                                                       if (realIndex >= RadialMenuParameters.NumberOfSections)
                                                       {
                                                           realIndex -= RadialMenuParameters.NumberOfSections;
                                                       }
                                                       RadialMenuItem item = _items[realIndex];
                                                       if (item != null && !item.Enabled)
                                                       {
		                                                    ShowToastMessage(item.DisabledHintMessage);
	                                                    }
	                                                    else if (item != null && item.ClickListener != null)
	                                                    {
	                                                        Hide(item);
	                                                    }
	                                                    else
	                                                    {
	                                                        Hide();
	                                                    }
	                                                }
	                                                else
	                                                {
	                                                    // Unlike NoMove, this snap-back does not set
	                                                    // _inAnimation and has no listener, so the user can
	                                                    // touch again while it runs.
	                                                    AnimatorSet translation = new AnimatorSet();
	                                                    Point point = CalculateFinalPosition();
	                                                    if (point != null)
	                                                    {
	                                                        translation.Play(ObjectAnimator.OfFloat(_radialLayoutView, "translationX", point.X))?.With(ObjectAnimator.OfFloat(_radialLayoutView, "translationY", point.Y));
	                                                    }
	                                                    translation.SetDuration(RadialMenuParameters.FadeInAnimationDuration);
	                                                    translation.SetInterpolator(_interpolator);
	                                                    translation.Start();
	                                                }
	                                                break;
	                                        }
	                                        // Down returns true early and the other actions return
	                                        // false, but OnTouchEvent ignores the result.
	                                        return false;
	                                    });
	    }

	    /// <summary>
	    /// AutoMove: the ring is already inside the screen, so a release outside the ring closes
	    /// the menu, while a release on an empty section keeps it open.
	    /// </summary>
	    private OnTouchListener CreateOnTouchListenerForAutoMove()
	    {
	        return new OnTouchListener((view, motionEvent) =>
	                                   {
	                                       switch (motionEvent.Action)
	                                       {
	                                           case MotionEventActions.Down:
	                                               int index = FindItemIndexAtPosition(GetEventWindowCoordinates(view, motionEvent));
	                                               SelectItem(index);
	                                               break;
	                                           case MotionEventActions.Move:
	                                               SelectItem(FindItemIndexAtPosition(GetEventWindowCoordinates(view, motionEvent)));
	                                               break;
	                                           case MotionEventActions.Up:
	                                               int releasedIndex = FindItemIndexAtPosition(GetEventWindowCoordinates(view, motionEvent));
	                                               SelectItem(-1);
	                                               // realIndex is computed for every release but read
	                                               // only after the release is known to be on an
	                                               // existing item.
	                                               int realIndex = releasedIndex + _firstMenuItemIndex;
	                                               if (realIndex >= RadialMenuParameters.NumberOfSections)
	                                               {
	                                                   realIndex -= RadialMenuParameters.NumberOfSections;
	                                               }
	                                               if (!_inAnimation)
	                                               {
	                                                   if (releasedIndex == -1)
	                                                   {
	                                                       Hide();
	                                                   }
	                                                   else if (IsValidItemIndex(releasedIndex))
	                                                   {
	                                                       RadialMenuItem item = _items[realIndex];
	                                                       if (item != null && !item.Enabled)
	                                                       {
		                                                        ShowToastMessage(item.DisabledHintMessage);
	                                                        }
	                                                        else if (item != null && item.ClickListener != null)
	                                                        {
	                                                            Hide(item);
	                                                        }
	                                                        else
	                                                        {
	                                                            Hide();
	                                                        }
	                                                    }
	                                                }
	                                                break;
	                                        }
	                                        return true;
	                                    });
	    }

	    /// <summary>
	    /// Converts touch coordinates relative to the view into window coordinates by adding the
	    /// view's window position. The result is truncated to whole pixels.
	    /// </summary>
	    private Point GetEventWindowCoordinates(View view, MotionEvent motionEvent)
	    {
            int[] loc = new int[2];
            view.GetLocationInWindow(loc);
            return new Point((int)(motionEvent.GetX() + loc[0]), (int)(motionEvent.GetY() + loc[1]));
        }

	    /// <summary>
	    /// Opens the menu. The rings turn from -135 to 0 degrees while they grow, AutoMove slides
	    /// the ring inside the screen, and the sections fade in while they turn. The last section's
	    /// show callback ends the animation state.
	    /// </summary>
	    private void AnimateIn(RadialMenuDisplayBehaviour displayBehaviour)
	    {
            // Both rings start transparent and get alpha 1 from their scale animations' listeners,
            // and the center images are shown at once.
            _innerCircleView.Alpha = INVISIBLE_ALPHA;
            _outerRingView.Alpha = INVISIBLE_ALPHA;
            Visibility = ViewStates.Visible;
            _centerImageBorderView.Alpha = FULLY_VISIBLE_ALPHA;
            _centerImageBackgroundView.Alpha = FULLY_VISIBLE_ALPHA;
            _centerView.Alpha = FULLY_VISIBLE_ALPHA;
            AnimatorSet rotation = new AnimatorSet();
            rotation.Play(ObjectAnimator.OfFloat(_innerCircleView, "rotation", -135, 0))?.With(ObjectAnimator.OfFloat(_outerRingView, "rotation", -135, 0));
            // Only AutoMove shifts the ring while it opens, taking half of
            // FadeInAnimationDuration. NoMove and SemiAutoMove start at the touch point.
            if (displayBehaviour == RadialMenuDisplayBehaviour.AutoMove)
            {
                Point point = CalculateFinalPosition();
                if (point != null)
                {
                    AnimatorSet translation = new AnimatorSet();
                    translation.Play(ObjectAnimator.OfFloat(_radialLayoutView, "translationX", point.X))?.With(ObjectAnimator.OfFloat(_radialLayoutView, "translationY", point.Y));
                    translation.SetDuration((long) (RadialMenuParameters.FadeInAnimationDuration * 0.5f));
                    translation.SetInterpolator(_interpolator);
                    translation.Start();
                }
            }
            rotation.SetDuration(RadialMenuParameters.FadeInAnimationDuration);
            rotation.SetInterpolator(new AccelerateDecelerateInterpolator());
            rotation.Start();

            AnimatorSet innerCycleAnimation = new AnimatorSet();
            // The inner circle and the section container grow together from scale 0 to 1.
            innerCycleAnimation.Play(ObjectAnimator.OfFloat(_innerCircleView, "scaleX", INVISIBLE_ALPHA, FULLY_VISIBLE_ALPHA))?.With(ObjectAnimator.OfFloat(_innerCircleView, "scaleY", INVISIBLE_ALPHA, FULLY_VISIBLE_ALPHA))?.With(ObjectAnimator.OfFloat(_sectionLayoutView, "scaleX", INVISIBLE_ALPHA, FULLY_VISIBLE_ALPHA))?.With(ObjectAnimator.OfFloat(_sectionLayoutView, "scaleY", INVISIBLE_ALPHA, FULLY_VISIBLE_ALPHA));
            innerCycleAnimation.SetDuration(RadialMenuParameters.FadeInAnimationDuration);
            innerCycleAnimation.SetInterpolator(_interpolator);
            innerCycleAnimation.AddListener(new AnimatorListener(_ =>
                                                                                 {
                                                                                     innerCycleAnimation.RemoveAllListeners();
                                                                                     _innerCircleView.Alpha = FULLY_VISIBLE_ALPHA;
                                                                                 }));

            AnimatorSet outerCycleAnimation = new AnimatorSet();
            // The keyframes 0, 0, 1 keep the outer ring at zero size for the first half and grow
            // it in the second half, so it appears after the inner circle.
            outerCycleAnimation.Play(ObjectAnimator.OfFloat(_outerRingView, "scaleX", INVISIBLE_ALPHA, INVISIBLE_ALPHA, FULLY_VISIBLE_ALPHA))?.With(ObjectAnimator.OfFloat(_outerRingView, "scaleY", INVISIBLE_ALPHA, INVISIBLE_ALPHA, FULLY_VISIBLE_ALPHA));
            outerCycleAnimation.SetDuration(RadialMenuParameters.FadeInAnimationDuration);
            outerCycleAnimation.SetInterpolator(_interpolator);
            outerCycleAnimation.AddListener(new AnimatorListener(_ =>
                                                                                 {
                                                                                     outerCycleAnimation.RemoveAllListeners();
                                                                                     _outerRingView.Alpha = FULLY_VISIBLE_ALPHA;
                                                                                 }));

            AnimatorSet iconAnimation = new AnimatorSet();
            iconAnimation.SetDuration(RadialMenuParameters.FadeInAnimationDuration);
            iconAnimation.SetInterpolator(_interpolator);
            iconAnimation.AddListener(new AnimatorListener(null, _ =>
                                                                           {
                                                                               iconAnimation.RemoveAllListeners();
                                                                               // Each section plays its own show animation, and
                                                                               // only the last one gets the callback that clears
                                                                               // _inAnimation and raises DidAppear.
                                                                               for (int i = 0; i < _sectionIcons.Count; i++)
                                                                               {
                                                                                   if (i == _sectionIcons.Count - 1)
                                                                                   {
                                                                                       _sectionIcons[i].StartShowAnimation(() =>
                                                                                                                           {
                                                                                                                               _inAnimation = false;
                                                                                                                               DidAppear?.Invoke(this, EventArgs.Empty);
                                                                                                                               for (int l = 0; l < _sectionIcons.Count; l++)
                                                                                                                               {
                                                                                                                                   // Alphas are set again at the end so disabled items
                                                                                                                                   // keep DisabledMenuItemAlpha after the sections' own
                                                                                                                                   // show animations. Sections and items share indices.
                                                                                                                                   _sectionIcons[l].Alpha = _items[l].Enabled ? FULLY_VISIBLE_ALPHA : RadialMenuParameters.DisabledMenuItemAlpha;
                                                                                                                               }
                                                                                                                           });
                                                                                   }
                                                                                   else
                                                                                   {
                                                                                       _sectionIcons[i].StartShowAnimation();
                                                                                   }
                                                                               }
                                                                           }));
            for (int i = 0; i < _sectionIcons.Count; i++)
            {
                // Each section's alpha goes 0, then 0.1, then to its target, while its
                // customRotation turns from -135 to 0 degrees.
                iconAnimation.Play(ObjectAnimator.OfFloat(_sectionIcons[i], "alpha", INVISIBLE_ALPHA, 0.1f, _items[i].Enabled ? FULLY_VISIBLE_ALPHA : RadialMenuParameters.DisabledMenuItemAlpha))?.With(ObjectAnimator.OfFloat(_sectionIcons[i], "customRotation", -135, 0));
            }

            innerCycleAnimation.Start();
            outerCycleAnimation.Start();
            iconAnimation.Start();
	    }

	    /// <summary>
	    /// The host calls this for each window touch. Touch-downs are stored in window coordinates
	    /// (the view's window position plus the event's coordinates) for the point-less Show
	    /// overload. It returns false so the touch is never consumed here.
	    /// </summary>
	    public bool OnWindowTouchEventIntercepted(MotionEvent motionEvent)
	    {
	        if (motionEvent.ActionMasked == MotionEventActions.Down)
	        {
	            GetLocationInWindow(_touchLocation);
	            _lastTouchLocation[0] = _touchLocation[0] + motionEvent.GetX();
	            _lastTouchLocation[1] = _touchLocation[1] + motionEvent.GetY();
	        }
	        return false;
	    }

	    public override bool OnTouchEvent(MotionEvent motionEvent)
	    {
	        // The handler's result is ignored, and returning true consumes every touch while the
	        // menu is visible, so the views beneath get none of it.
	        _menuTouchListener?.OnTouch(this, motionEvent);

            // A touch-down on no item closes the menu. A touch-down on a disabled item keeps it
            // open, so the lift can show the item's hint.
            if (motionEvent.ActionMasked == MotionEventActions.Down && !IsValidItemIndex(FindItemIndexAtPosition(GetEventWindowCoordinates(this, motionEvent))))
            {
                Hide();
            }
            return true;
        }

        /// <summary>
        /// Gives the translation that moves the ring inside the screen, or null when it already
        /// fits. Corners are tested before single edges. A top-left between 0 and the margin counts
        /// as fitting. Example: 1080x1920 screen, status bar 50, diameter 600, margin 20, center
        /// (100,1000) gives a left of -200 and a top of 650, and the result is (20,650).
        /// </summary>
        private Point CalculateFinalPosition()
        {
            int margin = RadialMenuParameters.RadialMenuMargin;
            float diffX = _centerX - _diameter / 2;
            float diffY = _centerY - _diameter / 2 - _statusBarHeight;
            float rangeX = _screenWidth - _diameter - margin;
            float rangeY = _screenHeight - _statusBarHeight - _diameter - margin;

            if (diffX < 0f && diffY < 0f)
            {
                return new Point(margin, margin);
            }
            else if (diffX > rangeX && diffY < 0f)
            {
                return new Point((int)rangeX, margin);
            }
            else if (diffX > rangeX && diffY > rangeY)
            {
                return new Point((int)rangeX, (int)rangeY);
            }
            else if (diffX < 0 && diffY > rangeY)
            {
                return new Point(margin, (int)rangeY);
            }
            else if (diffX < 0f)
            {
                return new Point(margin, (int)diffY);
            }
            else if (diffY < 0f)
            {
                return new Point((int)diffX, margin);
            }
            else if (diffY > rangeY)
            {
                return new Point((int)diffX, (int)rangeY);
            }
            else if (diffX > rangeX)
            {
                return new Point((int)rangeX, (int)diffY);
            }
            return null;
        }

        /// <summary>
        /// Sizes the rings and the arc to the diameter, and the three center images to
        /// InnerSectionSize times the diameter, for example 600 x 0.3 = 180 px. It reads the size
        /// factors only here, so a factor changed later takes effect on the next SetSize.
        /// </summary>
        private void SetupViews()
	    {
            // A new section dictionary is created here, so SetupViews must run before
            // SetupItemViews uses it.
            _sectionIcons = new Dictionary<int, RadialMenuSectionLayout>();

            _outerRingView.SetSize(_diameter);
            _innerCircleView.SetSize(_diameter);
            _selectionArcView.SetSize(_diameter);

            // hide these views at the beginning
	        _selectionArcView.Alpha = INVISIBLE_ALPHA;
            _outerRingView.Alpha = INVISIBLE_ALPHA;
            _innerCircleView.Alpha = INVISIBLE_ALPHA;

	        _radialLayoutView.LayoutParameters = new LayoutParams((int) _diameter, (int) _diameter);
	        _selectionArcView.LayoutParameters = new LayoutParams((int) _diameter, (int) _diameter);
	        LayoutParams layoutParameters = new LayoutParams((int) _diameter, (int) _diameter);
	        layoutParameters.AddRule(LayoutRules.CenterInParent);
	        _sectionLayoutView.LayoutParameters = layoutParameters;
	        layoutParameters = new LayoutParams((int) (_diameter * RadialMenuParameters.InnerSectionSize),
	                                            (int) (_diameter * RadialMenuParameters.InnerSectionSize));
	        layoutParameters.AddRule(LayoutRules.CenterInParent);
	        _centerView.LayoutParameters = layoutParameters;
	        // The three center images share one LayoutParams object, so they stay the same size
	        // and centred together.
	        _centerImageBorderView.LayoutParameters = layoutParameters;
	        _centerImageBackgroundView.LayoutParameters = layoutParameters;
	    }

	    private void SetupItemViews(List<RadialMenuItem> menuItemsList, int firstMenuItemIndex)
	    {
	        Visibility = ViewStates.Gone;

	        _currentlySelectedItem = -1;
	        _items = menuItemsList;
	        _firstMenuItemIndex = firstMenuItemIndex;
	        // Turns the layout so item firstMenuItemIndex sits at the top. For example, 8 sections
	        // with an offset of 2 give -90 - 90 = -180 degrees.
	        float startAngle = -90f - firstMenuItemIndex * (360f / RadialMenuParameters.NumberOfSections);

	        _innerCircleView.Initialize(startAngle, menuItemsList.Count + 1);
	        _innerCircleView.Invalidate();
	        _outerRingView.Initialize(startAngle, menuItemsList);
	        _outerRingView.Invalidate();
	        _selectionArcView.Invalidate();

	        // If there are more items than sections, the ring views are still set up for every
	        // item, but section icons are built only for the first NumberOfSections items.
	        int sectionCount = menuItemsList.Count;
	        if (menuItemsList.Count > RadialMenuParameters.NumberOfSections)
	        {
	            sectionCount = RadialMenuParameters.NumberOfSections;
	        }

	        // Old section views are removed before new ones are built, so a second Show does not
	        // stack them.
	        _sectionLayoutView.RemoveAllViews();
	        _sectionIcons.Clear();

	        for (int i = 0; i < sectionCount; i++)
	        {
	            RadialMenuSectionLayout sectionLayout = new RadialMenuSectionLayout(Context);
	            LayoutParams layoutParams = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
	            sectionLayout.LayoutParameters = layoutParams;
	            RadialMenuItem item = menuItemsList[i];
	            // Each section places itself from the start angle, its index, the diameter, the
	            // touch point and the status bar height, and is invisible until AnimateIn fades it
	            // in.
	            sectionLayout.CalculateAndSetPosition(item.Icon, CalculateIconSize(), item.Title, CalculateTextSize(), startAngle, i, _diameter, _centerX, _centerY, _radialLayoutView, _statusBarHeight);
	            sectionLayout.Alpha = INVISIBLE_ALPHA;
	            _sectionIcons[i] = sectionLayout;
	        }

	        // Sections are added only after all of them are built, in index order.
	        for (int i = 0; i < sectionCount; i++)
	        {
	            _sectionLayoutView.AddView(_sectionIcons[i]);
	        }

	    }

	    /// <summary>
	    /// Maps a window point to a visual section: 0 at the top, counting clockwise. It returns -1
	    /// when the point is inside the inner circle or outside the outer edge. Both radius tests
	    /// are strict.
	    /// </summary>
	    private int FindItemIndexAtPosition(Point point)
	    {
	        int[] locations = new int[2];
	        _radialLayoutView.GetLocationInWindow(locations);
	        float viewCenterX = locations[0] + _diameter / 2;
	        float viewCenterY = locations[1] + _diameter / 2;
	        // atan2 of the vector from the point to the center, minus 90, gives 0 at the top, 90
	        // at the right, 180 at the bottom (after the wrap) and 270 at the left.
	        float actionAngle = (float) (System.Math.Atan2(viewCenterY - point.Y, viewCenterX - point.X) * 180 / System.Math.PI);
	        float sectionAngle = 360f / RadialMenuParameters.NumberOfSections;
	        actionAngle -= 90f;
	        // Angles below minus half a section are wrapped by 360, so the result stays between 0
	        // and N-1.
	        if (actionAngle < -(sectionAngle / 2))
	        {
	            actionAngle += 360;
	        }
	        var distance = (float) System.Math.Sqrt((viewCenterX - point.X) * (viewCenterX - point.X) + (viewCenterY - point.Y) * (viewCenterY - point.Y));

	        if (distance > (_diameter / 2 * RadialMenuParameters.InnerSectionSize) && distance < _diameter / 2)
	        {
	            // Adding half a section centres each section on a multiple of the section angle.
	            // With 8 sections, a point to the right gives (90+22.5)/45 = 2.5, which floors to
	            // section 2.
	            return (int) System.Math.Floor((actionAngle + sectionAngle / 2) / sectionAngle);
	        }
	        return -1;
	    }

        /// <summary>
        /// Moves the arc to a section and gives it that item's color. Index -1 or a section that is
        /// empty or disabled hides the arc over 50 ms. A new section is ignored while _inAnimation
        /// is set.
        /// </summary>
        private void SelectItem(int index)
        {
            if (index == -1 || !IsEnabledItemIndex(index))
            {
                _currentlySelectedItem = -1;
                ObjectAnimator.OfFloat(_selectionArcView, "alpha", INVISIBLE_ALPHA)?.SetDuration(50)?.Start();
            }
            else if (_currentlySelectedItem != index && !_inAnimation)
            {
                ObjectAnimator.OfFloat(_selectionArcView, "alpha", FULLY_VISIBLE_ALPHA)?.SetDuration(50)?.Start();
                float sectionAngle = 360f / RadialMenuParameters.NumberOfSections;
                // The arc rotates over 50 ms when moving between sections, but jumps straight to
                // the section when nothing was selected, so it does not sweep in from an old
                // angle.
                if (_currentlySelectedItem != -1)
                {
                    // The arc is rotated by the visual index, because the section layout itself is
                    // already turned by the start angle.
                    Animator rotationAnimator = ObjectAnimator.OfFloat(_selectionArcView, "rotation", index * sectionAngle)?.SetDuration(50);
                    rotationAnimator?.SetInterpolator(_interpolator);
                    rotationAnimator?.Start();
                }
                else
                {
                    _selectionArcView.Rotation = index * sectionAngle;
                }

                int realIndex = index + _firstMenuItemIndex;
                if (realIndex >= RadialMenuParameters.NumberOfSections)
                {
                    realIndex -= RadialMenuParameters.NumberOfSections;
                }
                RadialMenuItem item = _items[realIndex];
                _selectionArcView.Color = item.Color;

                _currentlySelectedItem = index;
            }
        }

        /// <summary>
        /// True only when the visual section holds an item. For example, with 5 items, 8 sections
        /// and offset 0, section 6 is empty and returns false.
        /// </summary>
        private bool IsValidItemIndex(int index)
        {
            if (index == -1)
            {
                return false;
            }

            int realIndex = index + _firstMenuItemIndex;
            if (realIndex >= RadialMenuParameters.NumberOfSections)
            {
                realIndex -= RadialMenuParameters.NumberOfSections;
            }
            return realIndex >= 0 && realIndex < _items.Count;
        }

        /// <summary>
        /// Like IsValidItemIndex but also requires the item to be enabled. SelectItem uses it so
        /// disabled items are never highlighted.
        /// </summary>
        private bool IsEnabledItemIndex(int index)
        {
            if (index == -1)
            {
                return false;
            }

            int realIndex = index + _firstMenuItemIndex;
            if (realIndex >= RadialMenuParameters.NumberOfSections)
            {
                realIndex -= RadialMenuParameters.NumberOfSections;
            }
            return realIndex >= 0 && realIndex < _items.Count && _items[realIndex].Enabled;
        }

        /// <summary>
        /// Items not in the list from the last Show are ignored. _items is first assigned by Show,
        /// so these methods need a prior Show.
        /// </summary>
        public void DisableItem(RadialMenuItem item)
        {
            if (!IsValidItem(item))
            {
                return;
            }
            SetItemEnabled(item, false);
        }

        /// <summary>
        /// The message is stored on the item and shown as a short toast when the user releases over
        /// the disabled item.
        /// </summary>
        public void DisableItem(RadialMenuItem item, string message)
        {
            if (!IsValidItem(item))
            {
                return;
            }
            item.DisabledHintMessage = message;
            SetItemEnabled(item, false);
        }

        public void EnableItem(RadialMenuItem item)
        {
            if (!IsValidItem(item))
            {
                return;
            }
            SetItemEnabled(item, true);
        }

        private bool IsValidItem(RadialMenuItem item)
        {
            return item != null && _items.Contains(item);
        }

	    /// <summary>
	    /// Sets the flag and the section's alpha at once, and redraws the outer ring so it can
	    /// repaint that section. The section key equals the list position because SetupItemViews
	    /// builds sections in list order.
	    /// </summary>
	    private void SetItemEnabled(RadialMenuItem item, bool enabled)
	    {
	        item.Enabled = enabled;
            // Find index of provided item
            int realIndex = _items.IndexOf(item);
            // The arc is hidden when an item is disabled and shown when one is enabled, whichever
            // section it marks.
            _selectionArcView.Alpha = enabled ? FULLY_VISIBLE_ALPHA : INVISIBLE_ALPHA;
            SetSectionEnabled(realIndex, enabled);
	        _outerRingView.Invalidate();
	    }

	    private void SetSectionEnabled(int indexOfMenuItem, bool enable)
        {
            var section = _sectionIcons[indexOfMenuItem];
            section.Alpha = enable ? FULLY_VISIBLE_ALPHA : RadialMenuParameters.DisabledMenuItemAlpha;
            section.Invalidate();
        }

        /// <summary>
        /// Rebuilds one section from the item's current icon and title at the current size factors
        /// and replays its show animation. Items not in the current list are ignored.
        /// </summary>
        public void RefreshItem(RadialMenuItem item)
        {
            if (!IsValidItem(item))
            {
                return;
            }

            int indexOfMenuItem = _items.IndexOf(item);
            RadialMenuSectionLayout section = _sectionIcons[indexOfMenuItem];
            section.SetupSection(item.Icon, CalculateIconSize(), item.Title, CalculateTextSize());
            section.StartShowAnimation();
        }

        /// <summary>
        /// Text and icon sizes scale with the diameter. For example, diameter 600 and factor 0.1
        /// give 60 px.
        /// </summary>
        private int CalculateTextSize()
        {
            return (int) (_diameter * RadialMenuParameters.IconTextSizeFactor);
        }

        private int CalculateIconSize()
        {
            return (int) (_diameter * RadialMenuParameters.IconSizeFactor);
        }

        /// <summary>
        /// The soft-button bar height is the real display height minus the usable height, and 0
        /// when they match. For example, 2280 real and 2160 usable give 120.
        /// </summary>
        private int CalculateSoftButtonsBarHeight(global::Android.App.Activity activity)
        {
            var metrics = new DisplayMetrics();
            activity.WindowManager.DefaultDisplay.GetMetrics(metrics);
            int usableHeight = metrics.HeightPixels;
            activity.WindowManager.DefaultDisplay.GetRealMetrics(metrics);
            int realHeight = metrics.HeightPixels;
            if (realHeight > usableHeight)
            {
                return realHeight - usableHeight;
            }
            return 0;
        }

        /// <summary>
        /// Wraps a delegate as the Java touch interface. Deriving from Java.Lang.Object is what
        /// lets a managed class implement an Android listener interface.
        /// </summary>
        private class OnTouchListener : Object, View.IOnTouchListener
        {
            private readonly System.Func<View, MotionEvent, bool> _func;

            public OnTouchListener(System.Func<View, MotionEvent, bool> func)
            {
                _func = func;
            }

            public bool OnTouch(View view, MotionEvent motionEvent)
            {
                return _func.Invoke(view, motionEvent);
            }
        }


        /// <summary>
        /// The same delegate wrapper, for click events.
        /// </summary>
        private class OnClickListener : Object, View.IOnClickListener
        {
            private readonly System.Action<View> _action;

            public OnClickListener(System.Action<View> action)
            {
                _action = action;
            }

            public void OnClick(View view)
            {
                _action.Invoke(view);
            }
        }

        /// <summary>
        /// Null or empty messages are skipped, so a disabled item without a hint gives no feedback.
        /// </summary>
        private void ShowToastMessage(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                Toast.MakeText(Context, message, ToastLength.Short)?.Show();
            }
        }
	}
}
