/*
 * Hosts one flyout at a time in a bordered, elevated container placed directly below an attached
 * view. The container matches that view's width and is limited to the space beneath it or to an
 * optional maximum height. The last-constructed instance is held statically so that
 * ShowAttachedFlyout can reach it, and it is cleared when that instance leaves the window. Showing
 * a flyout returns a FlyoutToken bound to this view's check and hide callbacks; hiding through a
 * token that is no longer current only disposes that token. The overlay stays Gone while no flyout
 * is shown.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Android.Core.Views.Layout
{
    public sealed class FlyoutOverlayView : ViewGroup
    {
        #region Static Fields
 
        /// <summary>
        /// Null before any instance is built or after the current one detaches; ShowAttachedFlyout
        /// then returns null.
        /// </summary>
        private static FlyoutOverlayView _instance;
        #endregion

        #region Instance Fields

        private readonly FrameLayout _flyoutContainer;
        private readonly int _flyoutBorderSize;
        private readonly TapDetector _tapDetector = new();

        private View _flyoutElement;
        private View _attachedElement;
        private int? _maxHeight;
        private FlyoutToken _flyoutToken;

        #endregion

        #region Static Methods

        public static FlyoutToken ShowAttachedFlyout(View flyoutElement, View attachToElement, int? maxHeight)
        {
            return _instance?.ShowAttached(flyoutElement, attachToElement, maxHeight);
        }

        #endregion

        #region Constructors 

        public FlyoutOverlayView(Context context) : base(context)
        {
            _instance = this;

            _flyoutContainer = new FrameLayout(context)
            {
                Elevation = context.ConvertPointsToPixels(8),
                OutlineProvider = ViewOutlineProvider.Bounds
            };

            // The one-pixel padding leaves room for the border background around the flyout, and
            // measuring adds it twice to the height limit.
            _flyoutBorderSize = 1;
            _flyoutContainer.SetPadding(_flyoutBorderSize, _flyoutBorderSize, _flyoutBorderSize, _flyoutBorderSize);
            _flyoutContainer.SetClipToPadding(false);
            _flyoutContainer.SetBackgroundResource(Resource.Drawable.Flyout_Border_Background);

            AddView(_flyoutContainer);

            Visibility = ViewStates.Gone;
        }

        #endregion

        #region Protected Methods

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var width = MeasureSpec.GetSize(widthMeasureSpec);
            var height = MeasureSpec.GetSize(heightMeasureSpec);

            if (_attachedElement != null && _flyoutContainer != null && _attachedElement.Width > 0)
            {
                var attachedElementRect = GetAttachedElementRect();
                // Height left below the attached view, never negative. With overlay height 1000,
                // attached bottom 700, max height 200 and border 1, the limit is min(202, 300),
                // which is 202.
                var maxFlyoutContainerHeight = System.Math.Max(0, height - attachedElementRect.Bottom);

                if (_maxHeight.HasValue)
                    maxFlyoutContainerHeight = System.Math.Min(_maxHeight.Value + 2 * _flyoutBorderSize, maxFlyoutContainerHeight);

                // Width is forced to the attached view's width, while height may be anything up to
                // the computed limit.
                _flyoutContainer.Measure(
                    MeasureSpec.MakeMeasureSpec(_attachedElement.Width, MeasureSpecMode.Exactly),
                    MeasureSpec.MakeMeasureSpec(maxFlyoutContainerHeight, MeasureSpecMode.AtMost));
            }

            SetMeasuredDimension(width, height);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Skips layout until a flyout is set and its container has been measured with a
            // positive height.
            if (_attachedElement == null || _flyoutElement == null || _flyoutContainer.MeasuredHeight <= 0)
                return;

            var attachedElementRect = GetAttachedElementRect();

            var x = attachedElementRect.Left;
            var y = attachedElementRect.Bottom;
            _flyoutContainer.Layout(x, y, x + _flyoutContainer.MeasuredWidth, y + _flyoutContainer.MeasuredHeight);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            RequestLayout();
        }

        private void OnFlyoutElementLayoutChanged(object sender, LayoutChangeEventArgs eventArgs)
        {
            // A layout change in the flyout content re-runs measure and layout so the container
            // follows its new size.
            RequestLayout();
        }

        public override bool OnTouchEvent(MotionEvent motionEvent)
        {
            var attachedElementRect = GetAttachedElementRect();
            // Touches over the attached view are passed to the base handler instead of being
            // handled here.
            if (attachedElementRect.Contains((int)motionEvent.GetX(), (int)motionEvent.GetY()))
                return base.OnTouchEvent(motionEvent);

            // Every other touch is consumed by returning true; keyboard focus is cleared only when
            // the detector reports a tap.
            if (_tapDetector.OnTouchEvent(Context, motionEvent))
                this.ClearKeyboardFocusOnWindowFromView();
            
            return true;
        }

        protected override void OnDetachedFromWindow()
        {
            // Releases the flyout and the event handler and clears the static instance only if it
            // still points here, so a newer overlay stays reachable.
            _flyoutContainer.RemoveAllViews();
            
            if(_flyoutElement != null)
                _flyoutElement.LayoutChange -= OnFlyoutElementLayoutChanged;

            _flyoutElement = null;
            _attachedElement = null;
            if (_instance == this)
                _instance = null;

            base.OnDetachedFromWindow();
        }

        #endregion

        #region Members
    
        private FlyoutToken ShowAttached(View flyoutElement, View attachToElement, int? maxHeight)
        {
            if (flyoutElement == null || attachToElement == null)
                return null;

            // Showing the element that is already shown returns the existing token unchanged, even
            // if the attached view or max height differ.
            if (_flyoutElement == flyoutElement)
                return _flyoutToken;

            // HideCurrent disposes the previous token, so its holder can no longer hide the new
            // flyout.
            HideCurrent();

            _flyoutContainer.RemoveAllViews();

            _flyoutElement = flyoutElement;
            _attachedElement = attachToElement;
            _maxHeight = maxHeight;

            _flyoutElement.LayoutChange += OnFlyoutElementLayoutChanged;
                
            _flyoutContainer.AddView(_flyoutElement, LayoutParams.WrapContent, LayoutParams.WrapContent);

            Visibility = ViewStates.Visible;

            _flyoutToken = new FlyoutToken(IsCurrentFlyout, Hide);

            return _flyoutToken;
        }

        private void Hide(FlyoutToken flyoutToken)
        {
            if (flyoutToken == null)
                return;

            // A token that is no longer current is only disposed, and the flyout now shown stays
            // untouched.
            if (_flyoutToken != flyoutToken)
            {
                flyoutToken.Dispose();
                return;
            }

            HideCurrent();
        }

        private void HideCurrent()
        {
            // Does nothing when no flyout is shown, so calling it more than once is harmless.
            if (_flyoutContainer == null || _flyoutElement == null)
                return;

            _flyoutContainer.RemoveAllViews();
            _flyoutElement.LayoutChange -= OnFlyoutElementLayoutChanged;
            
            _flyoutElement = null;
            _attachedElement = null;

            Visibility = ViewStates.Gone;
            _flyoutToken?.Dispose();
            _flyoutToken = null;
        }

        private bool IsCurrentFlyout(FlyoutToken flyoutToken)
        {
            return flyoutToken != null && _flyoutToken == flyoutToken;
        }

        private Rect GetAttachedElementRect()
        {
            var position = new Point(0, 0);
            // Maps the attached view's top-left corner into this overlay's coordinates and builds
            // its rect from the view's current size.
            position = this.MapPoint(_attachedElement, position);
            return new Rect(position.X, position.Y, position.X + _attachedElement.Width, position.Y + _attachedElement.Height);
        }

        #endregion
    }
}
