/*
 * Draws a thin underline for an input field and lays a colored child strip over it to show the
 * field's state. In the default state, focus grows the focus color from the center and losing
 * focus hides it; warning and error show their colors straight away. Both Enabled and FieldState
 * lead to HandleStateChange. SetFocusState only records focus, so the strip changes on the next
 * state change or on a direct call to SwitchToFocusedState or SwitchToNormalState.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Java.Lang;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;

namespace DorvaLin.Android.Core.Views.Custom
{
    [Register("dorvaLin.android.core.views.custom.InputLineView")]
    public class InputLineView : ViewGroup
    {
        #region Fields

        /// <summary>
        /// Milliseconds for the strip to grow from zero to full width.
        /// </summary>
        private const int ANIMATION_DURATION = 250;

        /// <summary>
        /// Static, so all instances share one paint of each kind, created on first draw. The
        /// disabled dash lengths use the context of the first view drawn disabled.
        /// </summary>
        private static Paint _enabledLinePaint;
        private static Paint _disabledLinePaint;

        private View _animatedLineView;
        private ObjectAnimator _lineAnimation;

        private FieldState _fieldState;
        private bool _isInFocus;

        #endregion Fields

        #region Constructor

        public InputLineView(Context context) : base(context)
        {
            Init();
        }

        public InputLineView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        /// <summary>
        /// Any assignment, even of the same value, reapplies the state; a disabled view goes
        /// through the default-state handling.
        /// </summary>
        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;
                HandleStateChange();
            }
        }

        /// <summary>
        /// Assigning the current state again does nothing, so a running focus animation is not
        /// restarted.
        /// </summary>
        public FieldState FieldState
        {
            get => _fieldState;
            set
            {
                if (_fieldState == value)
                {
                    return;
                }

                _fieldState = value;

                HandleStateChange();
            }
        }

        /// <summary>
        /// Warning and Error set the strip's color and make it visible without animation.
        /// </summary>
        private void HandleStateChange()
        {
            if (!Enabled)
            {
                HandleDefaultState();
            }
            else
            {
                switch (_fieldState)
                {
                    case FieldState.Warning:
                        ShowRecommendedIndicator();
                        break;
                    case FieldState.Error:
                        ShowMandatoryIndicator();
                        break;
                    case FieldState.Default:
                        HandleDefaultState();
                        break;
                }
            }
        }

        private void ShowIndicator(global::Android.Graphics.Color color)
        {
            _animatedLineView.SetBackgroundColor(color);
            _animatedLineView.Visibility = ViewStates.Visible;
        }

        private void ShowRecommendedIndicator()
        {
            ShowIndicator(Colors.WarningIndicatorColor.ToAndroidColor());
        }

        private void ShowMandatoryIndicator()
        {
            ShowIndicator(Colors.ErrorIndicatorColor.ToAndroidColor());
        }

        /// <summary>
        /// Both switch methods act only when FieldState is Default, so this path changes nothing
        /// while a warning or error is set.
        /// </summary>
        private void HandleDefaultState()
        {
            if (_isInFocus)
            {
                SwitchToFocusedState();
            }
            else
            {
                SwitchToNormalState();
            }
        }

        /// <summary>
        /// A ViewGroup skips OnDraw by default, so drawing is turned on for the underline. The
        /// strip is created before the animation that targets it.
        /// </summary>
        private void Init()
        {
            SetWillNotDraw(false);
            CreateAnimatedLineView();
            LoadAnimation();
            AddView(_animatedLineView);
        }

        private void LoadAnimation()
        {
            // Animates scaleX on the strip from 0 to 1, slowing toward the end.
            _lineAnimation = ObjectAnimator.OfFloat(_animatedLineView, "scaleX", 0, 1);
            _lineAnimation.SetDuration(ANIMATION_DURATION);
            _lineAnimation.SetInterpolator(new DecelerateInterpolator());
        }

        private void CreateAnimatedLineView()
        {
            _animatedLineView = new View(Context)
            {
                LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent),
                Visibility = ViewStates.Gone
            };
            _animatedLineView.SetBackgroundColor(Colors.FieldWidgetInputLineFocused.ToAndroidColor());
        }

        #endregion Constructor

        #region Methods

        public void SwitchToFocusedState()
        {
            if (FieldState == FieldState.Default)
            {
                _animatedLineView.SetBackgroundColor(Colors.FieldWidgetInputLineFocused.ToAndroidColor());
                DoAnimation();
            }
        }

        /// <summary>
        /// Putting the pivot at half this view's width makes the strip grow outward from the
        /// center, since the child spans the whole width.
        /// </summary>
        private void DoAnimation()
        {
            _animatedLineView.Visibility = ViewStates.Visible;
            _animatedLineView.PivotX = (float)(Width * 0.5);
            _lineAnimation.Start();
        }

        /// <summary>
        /// Hides the strip at once, without animation.
        /// </summary>
        public void SwitchToNormalState()
        {
            if (FieldState == FieldState.Default)
            {
                _animatedLineView.SetBackgroundColor(Colors.FieldWidgetInputLine.ToAndroidColor());
                _animatedLineView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Only records focus; to update the strip right away, call SwitchToFocusedState or
        /// SwitchToNormalState.
        /// </summary>
        public void SetFocusState(bool isInFocus)
        {
            _isInFocus = isInFocus;
        }

        #endregion Methods

        #region Layouting

        /// <summary>
        /// With an unspecified width, the view measures 0x0. Otherwise it takes the given width and
        /// ignores the height spec. The height is 3 pixels when one point converts to at least 2
        /// pixels, else 2. For example, if 1 point is 3 px, the view is 3 px tall.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified)
            {
                SetMeasuredDimension(0, 0);
                return;
            }

            var width = MeasureSpec.GetSize(widthMeasureSpec);

            var maxChildHeight = Context.ConvertPointsToPixels(1) >= 2 ? 3 : 2;

            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                child?.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly),
                    MeasureSpec.MakeMeasureSpec(maxChildHeight, MeasureSpecMode.Exactly));
            }

            SetMeasuredDimension(width, maxChildHeight);
        }

        /// <summary>
        /// Each child covers the whole view.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                child?.Layout(0, 0, MeasuredWidth, MeasuredHeight);
            }
        }

        #endregion Layouting

        #region Drawing

        /// <summary>
        /// The line lies on the last pixel row; with a 3 px tall view it is drawn at y = 2.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            var paint = Enabled ? GetEnabledLinePaint() : GetDisabledLinePaint(Context);

            canvas.DrawLine(0, canvas.Height - 1, canvas.Width, canvas.Height - 1, paint);
        }

        private Paint GetEnabledLinePaint()
        {
            if (_enabledLinePaint == null)
            {
                _enabledLinePaint = new Paint
                {
                    Color = Colors.FieldWidgetInputLine.ToAndroidColor(),
                    StrokeWidth = 1
                };
            }

            return _enabledLinePaint;
        }

        /// <summary>
        /// Stroke style plus a dash effect makes the line dashed; the dash and gap lengths are
        /// Dimensions values converted to pixels.
        /// </summary>
        private Paint GetDisabledLinePaint(Context context)
        {
            if (_disabledLinePaint == null)
            {
                _disabledLinePaint = new Paint
                {
                    Color = Colors.FieldWidgetInputLineDisabled.ToAndroidColor(),
                    StrokeWidth = 1,
                };

                _disabledLinePaint.SetStyle(Paint.Style.Stroke);
                _disabledLinePaint.SetPathEffect(new DashPathEffect(new float[]
                {
                    context.ConvertPointsToPixels(Dimensions.FieldWidgetInputLineDisabledDashSize),
                    context.ConvertPointsToPixels(Dimensions.FieldWidgetInputLineDisabledGapSize)
                }, 0));
            }

            return _disabledLinePaint;
        }

        #endregion Drawing
    }
}
