/*
 * A ViewGroup that hands measuring, drawing, child layout and taps to a pluggable renderer that
 * works in cross-platform points. Measure specs and touch points are converted from pixels to
 * points before they reach the renderer, and measured sizes are converted back to pixels. A
 * CrossCanvas is created lazily and reused across draws, and renderers that own children also
 * receive the child collection built by SetChildren. Unloading releases the renderer, children and
 * canvas and runs at most once: on detach for ordinary views, and on Dispose for reusable views or
 * any view not yet unloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Framework.Rendering.View;

namespace DorvaLin.Android.Core.Rendering.View
{
    /// <summary>
    /// View capable of rendering in a custom coordinate space.
    /// </summary>
    public class RenderableView : ViewGroup, IRenderableView, IAutoWidthCapableView
    {
        #region Variables

        private IRenderer _renderer;
        private CrossCanvas _canvas;
        /// <summary>
        /// Cached from the renderer type in SetupEvents, so touch handling need not re-check it on
        /// each event.
        /// </summary>
        private bool _isInteractive;
        /// <summary>
        /// Set after OnUnload has run, so a detach followed by Dispose unloads only once.
        /// </summary>
        private bool _unloaded;

        #endregion

        #region Properties

        /// <summary>
        /// The renderer used to render the view.
        /// </summary>
        public IRenderer Renderer
        {
            get { return _renderer; }
            set
            {
                var oldRenderer = _renderer;
                _renderer = value;
                // Assigning null also clears the old renderer's target view and turns off tap
                // handling.
                UpdateRenderer(oldRenderer);
            }
        }

        /// <summary>
        /// If the view adopts the renderer background color by default.
        /// </summary>
        public bool IgnoreRendererBackground { get; set; }

        /// <summary>
        /// If the view is capable of rendering itself without taking 
        /// up the available space.
        /// </summary>
        public bool AutoWidth { get; set; }

        // ReSharper disable once InconsistentNaming
        private CrossViewCollection _childViewCollection = CrossViewCollection.Empty;

        #endregion

        public RenderableView(Context context) : base(context)
        {
        }

        public RenderableView(Context context, IAttributeSet attributeSet) : base(context, attributeSet)
        {
        }

        #region Renderer

        private void UpdateRenderer(IRenderer oldRenderer)
        {
            if (oldRenderer is IViewRenderer oldViewRenderer)
            {
                // The old renderer is detached from this view before the new one is attached.
                oldViewRenderer.ClearTargetView();
            }

            if (Renderer is IViewRenderer viewRenderer)
            {
                viewRenderer.SetTargetView(this);

                // When IgnoreRendererBackground is set, the view keeps its own background.
                if (!IgnoreRendererBackground)
                {
                    SetBackgroundColor(viewRenderer.BackgroundColor.ToAndroidColor());
                }
            }

            SetupEvents();
        }

        #endregion

        #region View Lifecycle

        /// <summary>
        /// Created on first use and kept until unload; it receives InvalidateDrawing as its redraw
        /// callback.
        /// </summary>
        private CrossCanvas Canvas => _canvas ?? (_canvas = new CrossCanvas(Context, InvalidateDrawing));

        // The renderer measures and draws the view.
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // AutoWidth affects only the conversion of the width spec.
            var sizeSpec = new CrossSizeSpec(
                GraphicsPrimitiveExtensions.ToCrossDimensionSpec(widthMeasureSpec, Context, AutoWidth),
                GraphicsPrimitiveExtensions.ToCrossDimensionSpec(heightMeasureSpec, Context));
            // A renderer that owns children measures them too, through its overload that receives them.
            var size = (Renderer is IChildOwnerRenderer childOwnerRenderer
                ? childOwnerRenderer.Measure(Canvas, _childViewCollection, sizeSpec) : Renderer?.Measure(Canvas, sizeSpec)) ?? CrossSize.Empty;
            // A missing renderer gives CrossSize.Empty; the size is in points and is converted to
            // pixels for Android.
            SetMeasuredDimension(Context.ConvertPointsToPixels(size.Width), Context.ConvertPointsToPixels(size.Height));
        }

        protected override void OnDraw(Canvas canvas)
        {
            // The native canvas changes with each draw pass, so it is set on the reused
            // CrossCanvas each time before the renderer draws.
            Canvas.SetNativeCanvas(canvas);
            Renderer?.Draw(Canvas);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            // Only child-owning renderers position children; with other renderers, children added
            // by SetChildren are left unplaced.
            if (Renderer is IChildOwnerRenderer childOwnerRenderer)
            {
                // The frame is this view's bounds within its parent, converted to points.
                var frame = new Rect(left, top, right, bottom).ToCrossRect(Context);
                childOwnerRenderer.Layout(_childViewCollection, frame);
            }
        }

        #endregion

        #region IRenderableView

        public void InvalidateSize()
        {
            // Asks for a new measure and layout and also for a redraw.
            RequestLayout();
            InvalidateDrawing();
        }

        public void InvalidateDrawing()
        {
            Invalidate();
        }

        #endregion

        #region Children

        /// <summary>
        /// Each view is wrapped with its tag and appended with wrap-content params; passing true to
        /// AddViewInLayout skips the layout request that AddView would make.
        /// </summary>
        protected void SetChildren(IEnumerable<global::Android.Views.View> views)
        {
            var crossViews = views.Select(CreateChildView).ToArray();
            _childViewCollection = new CrossViewCollection(crossViews);

            foreach (var crossView in crossViews)
            {
                AddViewInLayout(crossView.PlatformView, -1, new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent), true);
            }
        }

        private ICrossView<global::Android.Views.View> CreateChildView(global::Android.Views.View view)
        {
            var tag = string.Empty;

            var viewTag = view.Tag;
            if (viewTag != null)
            {
                try
                {
                    // A tag that cannot be cast to a Java string keeps the default tag instead of
                    // failing child creation.
                    tag = viewTag.JavaCast<Java.Lang.String>()?.ToString() ?? string.Empty;
                }
                catch (Exception exception)
                {
                    // ignored
                }
            }

            return CrossView.Create(view, tag);
        }


        #endregion

        #region Events

        private void SetupEvents()
        {
            // Recomputed on every renderer change, including a change to null.
            _isInteractive = Renderer is IInteractiveRenderer;
        }

        public override bool OnTouchEvent(MotionEvent motionEvent)
        {
            // Non-interactive renderers leave touch handling to the ViewGroup default.
            if (!_isInteractive)
            {
                return base.OnTouchEvent(motionEvent);
            }

            switch (motionEvent.ActionMasked)
            {
                case MotionEventActions.Down:
                    Pressed = true;
                    // Consuming Down is what makes Android deliver the matching Up to this view.
                    return true;
                case MotionEventActions.Up:
                    // The tap is reported before Pressed is cleared.
                    HandlePointerUp(motionEvent);
                    Pressed = false;
                    return true;
                default:
                    return base.OnTouchEvent(motionEvent);
            }
        }

        private void HandlePointerUp(MotionEvent motionEvent)
        {
            // Presses held longer than TapTimeout are not taps; with a 100 ms timeout, an Up 150
            // ms after Down is ignored.
            if (motionEvent.EventTime - motionEvent.DownTime > ViewConfiguration.TapTimeout)
                return;

            // Event coordinates are view-local pixels, truncated to int and converted to points to
            // match the renderer's space.
            var tappedPoint = new Point((int) motionEvent.GetX(), (int) motionEvent.GetY()).ToCrossPoint(Context);
            (Renderer as IInteractiveRenderer)?.OnTapped(tappedPoint);
        }

        #endregion

        #region Disposal

        protected sealed override void OnDetachedFromWindow()
        {
            // The canvas is recycled on every detach, even for reusable views that keep their
            // renderer.
            _canvas?.Recycle();

            // Reusable views such as list rows keep their renderer and children across detach, so
            // they can be reattached.
            if (!(this is IReusableRenderableView))
            {
                UnloadIfNeeded();
            }

            base.OnDetachedFromWindow();

        }

        // NOTE: Since this view is explicitly created as a Layout and we use virtualized usage
        // we should be able to rely on OnDetached to run unload - but just in case we do this check here
        protected sealed override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnloadIfNeeded();
            }

            base.Dispose(disposing);
        }

        private void UnloadIfNeeded()
        {
            if (_unloaded)
                return;
            OnUnload();
            _unloaded = true;
        }

        /// <summary>
        /// Subclasses override this to release their own state and must call base; setting Renderer
        /// to null here also clears the renderer's target view.
        /// </summary>
        protected virtual void OnUnload()
        {
            _childViewCollection = CrossViewCollection.Empty;
            Renderer = null;
            _canvas?.Dispose();
            _canvas = null;
        }

        #endregion
    }
}
