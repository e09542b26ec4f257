/*
 * Draws a 2x2 grid of coloured squares in which a brighter highlight moves clockwise from upper
 * left through upper right and lower right to lower left. A repeating linear ValueAnimator runs
 * from 0 to 4 over one configured duration. Each OnDraw maps the current value to a quarter of the
 * cycle and cross-fades alpha from one square to the next, then asks for another frame. Drawing
 * happens only while the animator runs, so nothing appears until Start is called, and a draw after
 * Stop renders nothing.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using Point = Android.Graphics.Point;
using Rect = Android.Graphics.Rect;
using Color = DorvaLin.Core.Base.Resource.Color;

namespace DorvaLin.Android.Core.Views.Custom
{
    /// <summary>
    /// Use the View like this
    /// <![CDATA[
    /// <dorvaLin.android.core.views.custom.ProgressAnimationView
    ///     android:id="@+id/progress_animation"
    ///     android:layout_width="wrap_content"
    ///     android:layout_height="wrap_content"
    ///     android:layout_gravity="center"/>
    /// ]]>
    /// For correct work you need to call Start() method at first and then Stop() when you need.
    /// </summary>
    [Register("dorvaLin.android.core.views.custom.ProgressAnimationView")]
    public class ProgressAnimationView : View
    {
        /// <summary>
        /// OnDraw reads its animated value directly instead of using update callbacks, so frames
        /// are driven by PostInvalidateOnAnimation.
        /// </summary>
        private readonly ValueAnimator _valueAnimator;

        private readonly Paint _upperLeftPaint;
        private readonly Paint _upperRightPaint;
        private readonly Paint _lowerLeftPaint;
        private readonly Paint _lowerRightPaint;

        private readonly Rect _upperLeftRect;
        private readonly Rect _upperRightRect;
        private readonly Rect _lowerLeftRect;
        private readonly Rect _lowerRightRect;

        /// <summary>
        /// Alphas from 0 to 255 built from the configured opacities. Example: an opacity of 0.3
        /// gives 76 after truncation.
        /// </summary>
        private readonly int _inAlpha;
        private readonly int _outAlpha;

        public ProgressAnimationView(Context context) : this(context, null)
        {
        }

        public ProgressAnimationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _valueAnimator = new ValueAnimator();
            // Each unit of the 0 to 4 range is one handoff from one square to the next.
            _valueAnimator.SetFloatValues(new[] {0, 4f});
            _valueAnimator.SetDuration((long) Dimensions.AppProgressAnimationDuration.TotalMilliseconds);
            _valueAnimator.SetInterpolator(new LinearInterpolator());
            // -1 is ValueAnimator.INFINITE, so the animation repeats until Cancel.
            _valueAnimator.RepeatCount = -1;

            _upperLeftPaint = CreatePaint(Colors.AppProgressAnimationColor1);
            _upperRightPaint = CreatePaint(Colors.AppProgressAnimationColor2);
            _lowerRightPaint = CreatePaint(Colors.AppProgressAnimationColor3);
            _lowerLeftPaint = CreatePaint(Colors.AppProgressAnimationColor4);

            var cubeSize = Context.ConvertPointsToPixels(Dimensions.AppProgressAnimationCubeSize);
            var cubeSpacing = Context.ConvertPointsToPixels(Dimensions.AppProgressAnimationCubeSpacing);

            // Squares of cubeSize separated by cubeSpacing, laid out from the view's top-left
            // corner. The grid spans 2 * cubeSize + cubeSpacing in each direction, whatever size
            // the view is measured at.
            _upperLeftRect = new Rect(0, 0, cubeSize, cubeSize);
            _upperRightRect = new Rect(cubeSize + cubeSpacing, 0, 2 * cubeSize + cubeSpacing, cubeSize);
            _lowerLeftRect = new Rect(0, cubeSize + cubeSpacing, cubeSize, 2 * cubeSize + cubeSpacing);
            _lowerRightRect = new Rect(cubeSize + cubeSpacing, cubeSize + cubeSpacing, 2 * cubeSize + cubeSpacing,
                2 * cubeSize + cubeSpacing);

            _inAlpha = (int)(Dimensions.AppProgressAnimationInColorOpacity * 255);
            _outAlpha = (int)(Dimensions.AppProgressAnimationOutColorOpacity * 255);
        }

        public void Start()
        {
            _valueAnimator.Start();
            // The invalidate draws the first frame. Every later frame is requested by OnDraw
            // itself.
            Invalidate();
        }

        public void Stop()
        {
            _valueAnimator.Cancel();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // A fixed square size converted from points, ignoring both measure specs.
            SetMeasuredDimension(Context.ConvertPointsToPixels(Dimensions.AppProgressAnimationSize), 
                Context.ConvertPointsToPixels(Dimensions.AppProgressAnimationSize));
        }

        protected override void OnDraw(Canvas canvas)
        {
            // Linear cross-fade: at 0 the outgoing square has the bright alpha and the incoming
            // one the dim alpha, and at 1 they swap. Example: at 0.25 with in 255 and out 76,
            // outPaint = 76 + 0.75 * 179 = 210 and inPaint = 76 + 0.25 * 179 = 120.
            void SetPaintAlpha(Paint outPaint, Paint inPaint, float currentValue)
            {
                outPaint.Alpha = (int) (_outAlpha + (1 - currentValue) * (_inAlpha - _outAlpha));
                inPaint.Alpha = (int) (_outAlpha + currentValue * (_inAlpha - _outAlpha));
            }

            // When the animator is not running, nothing is drawn and no new frame is requested,
            // which ends the redraw loop.
            if (!_valueAnimator.IsRunning)
                return;

            // Every square is reset to the dim alpha each frame, so only the current pair differs.
            _upperLeftPaint.Alpha = _outAlpha;
            _upperRightPaint.Alpha = _outAlpha;
            _lowerRightPaint.Alpha = _outAlpha;
            _lowerLeftPaint.Alpha = _outAlpha;
            var animatedValue = (float) _valueAnimator.AnimatedValue;

            // Example: a value of 2.5 falls in the third quarter and shows lower right and lower
            // left each halfway through their fade.
            if (animatedValue < 1f)
            {
                SetPaintAlpha(_upperLeftPaint, _upperRightPaint, animatedValue);
            }
            else if (animatedValue < 2f)
            {
                SetPaintAlpha(_upperRightPaint, _lowerRightPaint, animatedValue - 1);
            }
            else if (animatedValue < 3f)
            {
                SetPaintAlpha(_lowerRightPaint, _lowerLeftPaint, animatedValue - 2);
            }
            else
            {
                SetPaintAlpha(_lowerLeftPaint, _upperLeftPaint, animatedValue - 3);
            }

            canvas.DrawRect(_upperLeftRect, _upperLeftPaint);
            canvas.DrawRect(_upperRightRect, _upperRightPaint);
            canvas.DrawRect(_lowerLeftRect, _lowerLeftPaint);
            canvas.DrawRect(_lowerRightRect, _lowerRightPaint);

            // Requests the next frame, which keeps the view redrawing for as long as the animator
            // runs.
            PostInvalidateOnAnimation();
            base.OnDraw(canvas);
        }

        private Paint CreatePaint(Color color)
        {
            var paint = new Paint
            {
                Color = color.ToAndroidColor()
            };
            paint.SetStyle(Paint.Style.Fill);
            return paint;
        }
    }
}
