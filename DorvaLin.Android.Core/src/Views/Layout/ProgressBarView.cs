/*
 * Draws an animated loading bar on a SurfaceView from its own worker thread. Its settings arrive
 * through one-way bindings to an IProgressBar, created on the first non-null DataContext.
 * SurfaceChanged starts the thread, whose Run method builds the Bezier interpolator once and then
 * loops: UpdateAnimation computes the bar's left edge, its width and how long to sleep, and
 * RunAnimationStep locks the canvas and calls DrawProgress. HasProgress controls visibility, and
 * clearing it while the bar is shown starts a fade-out that the worker finishes by posting Hide to
 * the main looper. SurfaceDestroyed clears _running and joins the thread, so the next
 * SurfaceChanged starts a fresh one.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using AndroidX.Core.View.Animation;
using Cirrious.MvvmCross.Binding.BindingContext;
using Java.Lang;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Layout;
using Math = System.Math;

namespace DorvaLin.Android.Core.Views.Layout
{
    [Register("dorvaLin.android.core.views.layout.ProgressBarView")]
    public class ProgressBarView : SurfaceView, IBindingOwnerView, ISurfaceHolderCallback, IRunnable
    {
        /// <summary>
        /// Held around each lock, draw and post of the canvas, so only one frame at a time touches
        /// the surface.
        /// </summary>
        private readonly object _surfaceLockObject = new object();

        // The surface holder
        private ISurfaceHolder _surfaceHolder = null!;

        // Thread for animation
        private Thread _thread = null!;

        // Is animating or not
        private bool _running;

        // Paint for drawing
        private Paint _paint = null!;
        private Paint _barPaint = null!;
        private Paint _fadeoutPaint = null!;

        // Has progress or not
        private bool _hasProgress;

        // Should draw in background or not
        private bool _inBackground;

        private const int FPS = 60;
        /// <summary>
        /// Fade-out length in milliseconds; the overlay's strength goes from 0 to 1 linearly across
        /// this span.
        /// </summary>
        private const long FADEOUT_TIME = 200L;
        /// <summary>
        /// Target gap between frames in milliseconds, used as the default sleep when nothing is
        /// fading out.
        /// </summary>
        private const long FRAME_TIME = 16L;

        /// <summary>
        /// Zero means the cycle has not started; UpdateAnimation stamps it with the uptime on its
        /// first timed frame.
        /// </summary>
        private long _animationStartTime;
        private long _lastUpdateTime;
        private IInterpolator _interpolator = null!;
        private int _currentBarLeft;
        private int _currentBarWidth;

        /// <summary>
        /// Fade-out state is written by FadeOut and CancelFadeOut from property setters and read by
        /// UpdateAnimation and DrawProgress on the worker thread.
        /// </summary>
        private bool _fadingOut;
        private long _fadeoutStartTime;
        private float _fadeoutStrength;
        /// <summary>
        /// Ensures Hide is posted once per fade-out, even though frames keep running after the
        /// strength reaches 1.
        /// </summary>
        private bool _fadeoutHidePosted;

        public IMvxBindingContext BindingContext { get; set; } = null!;

        public IProgressBar DataContext
        {
            get => BindingContext?.DataContext as IProgressBar;

            set
            {
                // Null is ignored, so the last bound view model stays in place.
                if (value == null)
                    return;

                // The first view model creates the binding set; later ones only swap the
                // DataContext of the existing bindings.
                if (BindingContext == null)
                    SetBindings(value);
                else
                    BindingContext.DataContext = value;
            }
        }

        public bool HasProgress
        {
            get => _hasProgress;

            set
            {
                _hasProgress = value;
                ProgressChanged();
            }
        }

        public bool InBackground
        {
            get => _inBackground;

            set
            {
                _inBackground = value;
                InBackgroundChanged();
            }
        }

        public int TotalDurationMSecs { get; set; }
        public int AnimationDurationMSecs { get; set; }
        public int DelayMSecs { get; set; }
        public int StartPosition { get; set; }
        public int StartWidth { get; set; }
        public int EndPosition { get; set; }
        public int EndWidth { get; set; }
        /// <summary>
        /// Must hold at least four values (x1, y1, x2, y2) before the surface changes, because
        /// InitializeAnimation reads indices 0 to 3 on the worker thread.
        /// </summary>
        public float[] CubicBezierControlPoints { get; set; } = null!;

        public ProgressBarView(Context context) : base(context)
        {
            Initialize();
        }

        public ProgressBarView(Context context, IAttributeSet attributeSet) : base(context, attributeSet)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Places the surface above the window, so the bar is not covered by other views.
            SetZOrderOnTop(true);
            // Stays Gone until HasProgress becomes true; ProgressChanged treats Gone as "not
            // showing".
            Visibility = ViewStates.Gone;

            _surfaceHolder = Holder;
            _surfaceHolder.AddCallback(this);
            _paint = new Paint { Color = Colors.LoadingIndicatorBackgroundColor.ToAndroidColor() };
            _barPaint = new Paint { Color = Colors.LoadingIndicatorBarColor.ToAndroidColor() };
            _fadeoutPaint = new Paint { Color = Colors.FormSeparator.ToAndroidColor() };
        }

        /// <summary>
        /// Apply pushes the current view-model values through the setters, so HasProgress and
        /// InBackground can change visibility right away.
        /// </summary>
        private void SetBindings(IProgressBar progressBar)
        {
            BindingContext = new MvxBindingContext(progressBar);
            var bindings = this.CreateBindingSet<ProgressBarView, IProgressBar>();
            bindings.Bind(this).For(view => view.AnimationDurationMSecs).To(vm => vm.AnimationDurationMSecs).OneWay();
            bindings.Bind(this).For(view => view.DelayMSecs).To(vm => vm.DelayMSecs).OneWay();
            bindings.Bind(this).For(view => view.StartPosition).To(vm => vm.StartPosition).OneWay();
            bindings.Bind(this).For(view => view.StartWidth).To(vm => vm.StartWidth).OneWay();
            bindings.Bind(this).For(view => view.EndPosition).To(vm => vm.EndPosition).OneWay();
            bindings.Bind(this).For(view => view.EndWidth).To(vm => vm.EndWidth).OneWay();
            bindings.Bind(this).For(view => view.CubicBezierControlPoints).To(vm => vm.CubicBezierControlPoints).OneWay();
            bindings.Bind(this).For(view => view.TotalDurationMSecs).To(vm => vm.TotalDurationMSecs).OneWay();
            bindings.Bind(this).For(view => view.InBackground).To(vm => vm.InBackground).OneWay();
            bindings.Bind(this).For(view => view.HasProgress).To(vm => vm.HasProgress).OneWay();
            bindings.Apply();
        }

        public void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height)
        {
            // Size changes can repeat; only the first one, or the first after SurfaceDestroyed,
            // starts a thread.
            if (_thread == null)
            {
                _thread = new Thread(this);
                _running = true;
                _thread.Start();
            }
        }

        public void SurfaceCreated(ISurfaceHolder holder)
        {
        }

        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
            var retry = true;
            // Clearing the flag lets the loop in Run exit after its current sleep, and Join then
            // waits for that.
            _running = false;

            // Join is retried after an InterruptedException until the worker has really ended, so
            // the surface is not released while a frame may still be drawn.
            while (retry)
            {
                try
                {
                    _thread?.Join();
                    retry = false;
                }
                catch (InterruptedException)
                {
                    /* Ignore and try again. */
                }
            }

            // Cleared so that a later SurfaceChanged creates a new thread instead of reusing the
            // finished one.
            _thread = null;
        }

        public void Run()
        {
            InitializeAnimation();

            // Runs on the worker thread; sleepTime comes out as 0 while fading out, so fade frames
            // are drawn back to back.
            while (_running)
            {
                UpdateAnimation(out var sleepTime, out var redraw);

                if (redraw)
                    RunAnimationStep();

                Thread.Sleep(sleepTime);
            }
        }

        private void RunAnimationStep()
        {
            Canvas canvas = null!;

            // LockCanvas yields null when the surface is not valid; then nothing is drawn and
            // UnlockCanvas returns early. Exceptions from drawing are swallowed so the loop keeps
            // running.
            lock (_surfaceLockObject)
            {
                try
                {
                    canvas = LockCanvas();

                    if (canvas != null)
                        DrawProgress(canvas);
                }
                catch
                {
                }
                finally
                {
                    UnlockCanvas(canvas);
                }
            }
        }

        private Canvas LockCanvas()
        {
            try
            {
                // The surface can become invalid between frames; checking IsValid and catching
                // failures turns both cases into a null canvas.
                return _surfaceHolder.Surface is { IsValid: true } ? _surfaceHolder.LockCanvas() : null!;
            }
            catch
            {
                return null!;
            }
        }

        private void UnlockCanvas(Canvas canvas)
        {
            // A canvas that was never locked must not be posted.
            if (canvas == null)
                return;

            try
            {
                _surfaceHolder.UnlockCanvasAndPost(canvas);
            }
            catch
            {
            }
        }

        private void ProgressChanged()
        {
            // Both Visible and Invisible count as showing, so a bar hidden only by InBackground
            // still fades out.
            var showing = Visibility != ViewStates.Gone;

            if (HasProgress)
            {
                // A new request for progress stops any fade-out in progress; if the view is still
                // showing, it simply keeps animating.
                CancelFadeOut();

                // Show progress bar
                if (!showing)
                    Show();
            }
            else
            {
                // Hide progress bar
                if (showing)
                    FadeOut();
                else
                    Hide();
            }
        }

        private void InBackgroundChanged()
        {
            // Only Visible and Invisible are swapped; a Gone bar stays Gone whatever InBackground
            // becomes.
            if (InBackground && Visibility == ViewStates.Visible)
            {
                // Hide when it is in background and still showing it
                Visibility = ViewStates.Invisible;
            }
            else if (!InBackground && Visibility == ViewStates.Invisible)
            {
                // Show it back when it is not in background and is hidden
                Visibility = ViewStates.Visible;
            }
        }

        private void Show()
        {
            // Do not mess with the visibility when the progress bar is is the background, because this
            // is the only way to communicate whether the loading indicator should be hidden.
            if (Visibility != ViewStates.Invisible)
                Visibility = ViewStates.Visible;
        }

        private void Hide()
        {
            Visibility = ViewStates.Gone;
        }

        private void FadeOut()
        {
            // Without the worker thread nothing would advance the fade, so the view is hidden at
            // once.
            if (_running == false)
            {
                Hide();
                return;
            }

            // The start time is reset to 0 so that UpdateAnimation stamps it on the next frame;
            // strength and the posted flag start over for this fade.
            _fadeoutStrength = 0;
            _fadeoutHidePosted = false;
            _fadeoutStartTime = 0;

            _fadingOut = true;
        }

        private void CancelFadeOut()
        {
            _fadingOut = false;
        }

        // Animation-related methods

        private void InitializeAnimation()
        {
            _animationStartTime = 0;
            // Built once per thread start, so later changes to CubicBezierControlPoints take
            // effect only after the surface is recreated.
            _interpolator = PathInterpolatorCompat.Create(CubicBezierControlPoints[0], CubicBezierControlPoints[1], CubicBezierControlPoints[2], CubicBezierControlPoints[3]);
            _currentBarLeft = 0;
            _currentBarWidth = 0;
            _fadeoutStartTime = 0;
        }

        /// <summary>
        /// Sets the bar geometry for the current moment and tells Run whether to draw and how long
        /// to sleep. With either duration at 0 it only idles in FRAME_TIME steps.
        /// </summary>
        private void UpdateAnimation(out long sleepTime, out bool redraw)
        {
            if (AnimationDurationMSecs == 0 || TotalDurationMSecs == 0)
            {
                redraw = false;
                sleepTime = FRAME_TIME;

                return;
            }

            if (_animationStartTime == 0)
                _animationStartTime = GetTime();

            var currentTime = GetTime();
            // The cycle repeats every TotalDurationMSecs; e.g. total 2000, start 10000, now 13500
            // gives position 1500.
            var positionInCycle = (currentTime - _animationStartTime) % TotalDurationMSecs;

            // The bar moves during the first AnimationDurationMSecs of each cycle and then rests.
            // With animation 1000 and position 1500, it redraws only while the last left edge is
            // still below EndPosition.
            redraw = (positionInCycle < AnimationDurationMSecs) || _currentBarLeft < EndPosition;

            if (redraw)
            {
                // Position 500 of a 1000 ms animation gives 0.5, eased by the interpolator. If
                // that yields 0.5 with StartPosition 0 and EndPosition 300, the left edge is 150;
                // the width is blended the same way.
                var amountOfTime = positionInCycle / (float)AnimationDurationMSecs;
                var fraction = _interpolator.GetInterpolation(amountOfTime);

                _currentBarLeft = (int)(StartPosition + (EndPosition - StartPosition) * fraction);
                _currentBarWidth = (int)(StartWidth + (EndWidth - StartWidth) * fraction);
            }

            if (_fadingOut)
            {
                // Stamping the start time on the first fade frame measures the fade from when the
                // worker first sees it, not from when FadeOut was called.
                if (_fadeoutStartTime == 0)
                    _fadeoutStartTime = currentTime;

                var fadeoutTime = currentTime - _fadeoutStartTime;

                // E.g. 100 ms into the fade gives 0.5; from 200 ms on it stays at 1.
                _fadeoutStrength = Math.Min(1f, fadeoutTime / (float)FADEOUT_TIME);

                redraw = true;
                _lastUpdateTime = currentTime;

                sleepTime = 0;

                if (!_fadeoutHidePosted && _fadeoutStrength >= 1)
                {
                    _fadeoutHidePosted = true;

                    // Visibility is changed on the main looper, since this code runs on the worker
                    // thread.
                    new Handler(Context.MainLooper).Post(Hide);
                }
            }
            else
            {
                // Set sleep time to reach certain FPS
                sleepTime = FRAME_TIME;

                // Subtracts the time already spent since the last frame: if that was 10 ms, it
                // sleeps 6; if it was 20 ms, Max clamps the sleep to 0.
                if (_lastUpdateTime > 0)
                    sleepTime = Math.Max(0, FRAME_TIME - (currentTime - _lastUpdateTime));

                _lastUpdateTime = currentTime;
            }
        }

        /// <summary>
        /// Paints, in order, the full background, then the bar at full height from the stored left
        /// and width scaled by ConvertPointsToPixels, and then any fade overlay on top.
        /// </summary>
        private void DrawProgress(Canvas canvas)
        {
            canvas.DrawRect(0, 0, canvas.Width, canvas.Height, _paint);

            var width = Context.ConvertPointsToPixels(_currentBarWidth);
            var left = Context.ConvertPointsToPixels(_currentBarLeft);

            canvas.DrawRect(left, 0, left + width, canvas.Height, _barPaint);

            if (_fadingOut)
                DrawFadeout(canvas);
        }

        private void DrawFadeout(Canvas canvas)
        {
            // Strength 0.5 gives alpha (int)127.5 = 127; at 1 the overlay is fully opaque and
            // covers the bar.
            _fadeoutPaint.Alpha = (int)(255 * _fadeoutStrength);

            canvas.DrawRect(0, 0, canvas.Width, canvas.Height, _fadeoutPaint);
        }

        private long GetTime()
        {
            return SystemClock.UptimeMillis();
        }
    }
}
