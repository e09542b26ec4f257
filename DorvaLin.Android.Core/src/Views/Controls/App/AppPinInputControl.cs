/*
 * Custom-drawn four-digit PIN entry that shows one circle per digit and takes numeric keys from
 * the soft keyboard. It declares itself a text editor with a number input connection, and OnKeyUp
 * turns digit and delete keys into Pin edits. Every Pin assignment is sanitized to digits and
 * capped at four. SetPin then starts fade animators for the slots that gained or lost a digit,
 * redraws and raises PinChanged. OnDraw centers the circles in a row, fills a slot while its
 * animator runs or its digit is set, and outlines each circle in the normal or error color.
 */
using System;
using System.Linq;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;
using DorvaLin.CrossApp.Core.Pages.Controls;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Android.Core.Views.Controls.App
{
    public sealed class AppPinInputControl : View, ICrossAppPinInputControl
    {
        /// <summary>
        /// Number of digits, circles and animators; entry stops at this length.
        /// </summary>
        private const int MAX_LENGTH = 4;

        /// <summary>
        /// One fade animator per circle slot; each animates that slot's fill alpha.
        /// </summary>
        private readonly ValueAnimator[] _digitAnimators = new ValueAnimator[MAX_LENGTH];

        private string _pin = string.Empty;

        private readonly Paint _digitBorderPaint;
        private readonly Paint _digitErrorBorderPaint;
        private readonly Paint _digitFillPaint;

        private bool _hasError;



        #region Public properties

        public bool Visible { get => Visibility == ViewStates.Visible; set => Visibility = value ? ViewStates.Visible : ViewStates.Gone; }


        public string Pin { get => _pin; set => SetPin(SanitizePin(value)); }


        private string SanitizePin(string pin)
        {
            if (pin == null) return string.Empty;
            // Keeps only ASCII digits and the first four of them, so "12a345" becomes "1234" and
            // null becomes empty.
            return new string(pin.Where(digit => '0' <= digit && digit <= '9')
                                 .Take(MAX_LENGTH)
                                 .ToArray());
        }


        private void SetPin(string value)
        {
            // An unchanged value raises no event and starts no animation.
            if (_pin.Equals(value)) return;

            // Runs before _pin is replaced, because it needs the old length.
            UpdateAnimators(_pin.Length, value.Length);

            _pin = value;

            Invalidate();

            PinChanged?.Invoke(this, EventArgs.Empty);
        }


        public event EventHandler PinChanged;


        public bool HasError
        {
            get => _hasError;
            set
            {
                _hasError = value;
                // Redraws so the border switches between the normal and error paint.
                Invalidate();
            }
        }


        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;
                UpdateEnabledState();
            }
        }

        #endregion


        #region Construction and destruction

        public AppPinInputControl(Context context) : base(context)
        {
            // Focusable in touch mode, so a tap can give it keyboard focus.
            Focusable          = true;
            FocusableInTouchMode = true;
            Clickable          = true;

            _digitBorderPaint = CreatePaint(Colors.AppControlPinInputCircleColor.ToAndroidColor(), Paint.Style.Stroke);
            _digitErrorBorderPaint = CreatePaint(Colors.AppControlPinInputErrorCircleColor.ToAndroidColor(),
                                                 Paint.Style.Stroke);
            _digitFillPaint = CreatePaint(Colors.AppControlPinInputCircleColor.ToAndroidColor(),
                                          Paint.Style.Fill);

            for (var i = 0; i < _digitAnimators.Length; i++)
            {
                _digitAnimators[i] = new ValueAnimator();
                // All animators share one duration; their start and end values are set per change
                // in UpdateAnimators.
                _digitAnimators[i].SetDuration((long) Dimensions.AppControlPinInputCircleFadeDuration.TotalMilliseconds);
            }
        }

        #endregion


        #region Interface implementations

        void ICrossAppPinInputControl.RequestFocus()
        {
            RequestFocus();
            this.ShowKeyboard(ShowFlags.Implicit);
        }

        #endregion


        #region Private functionality

        private void UpdateEnabledState()
        {
            // Dims to a quarter opacity when disabled; key input is ignored then as well.
            this.Alpha = Enabled ? 1 : 0.25f;
        }


        private Paint CreatePaint(global::Android.Graphics.Color color, Paint.Style style)
        {
            var paint = new Paint
                        {
                            Color = color,
                            StrokeWidth = Context.ConvertPointsToPixels(Dimensions.AppControlPinInputBorderThickness),
                            AntiAlias = true
                        };
            paint.SetStyle(style);

            return paint;
        }


        // Reconfigures the needed animators when the number of pin digits changes
        private void UpdateAnimators(int oldPinLength, int newPinLength)
        {
            // Local function for the animation configuration
            void ConfigureAnimator(ValueAnimator animator, int start, int end)
            {
                animator.SetIntValues(start, end);
                animator.Start();
            }

            // Equal lengths need no fade, and lengths above the slot count have no animator.
            if (oldPinLength == newPinLength) return;
            if (oldPinLength > MAX_LENGTH || newPinLength > MAX_LENGTH) return;

            if (oldPinLength > newPinLength)
            {
                // Digits were removed, so slots from the new to the old length fade out; "1234" to
                // "1" fades slots 1 to 3.
                for (var i = newPinLength; i < oldPinLength; i++)
                {
                    ConfigureAnimator(_digitAnimators[i], 255, 0);
                }
            }
            else
            {
                // Digits were added, so slots from the old to the new length fade in; "12" to
                // "1234" fades in slots 2 and 3.
                for (var i = oldPinLength; i < newPinLength; i++)
                {
                    ConfigureAnimator(_digitAnimators[i], 0, 255);
                }
            }
        }

        #endregion


        #region Event handling

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Width fills the offered size whatever the mode. Height is one circle plus the stroke
            // width, since a stroke straddles the circle's edge.
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), // Measure needed width
                                 Context.ConvertPointsToPixels(Dimensions.AppControlPinInputCircleSize + 
                                                               Dimensions.AppControlPinInputBorderThickness));   // Measure needed height
        }


        protected override void OnDraw(Canvas canvas)
        {
            var circleDiameter = Context.ConvertPointsToPixels(Dimensions.AppControlPinInputCircleSize);
            var circleRadius = circleDiameter / 2.0f;
            var circleSpacing = Context.ConvertPointsToPixels(Dimensions.AppControlPinInputCircleSpacing);

            // Row width of all circles and gaps, e.g. 4 × 40 + 3 × 20 = 220 px.
            var totalWidth = circleDiameter * MAX_LENGTH + circleSpacing * (MAX_LENGTH - 1);

            // Centers the row and starts at the first circle's center: with a 300 px canvas, (300
            // − 220) / 2 + 20 = 60.
            var xOffset = (canvas.Width - totalWidth) / 2.0f + circleRadius;
            // Shifts down by half a stroke, so the top of the outline isn't clipped.
            var yOffset = circleRadius + Context.ConvertPointsToPixels(Dimensions.AppControlPinInputBorderThickness) / 2.0f;

            for (var i = 0; i < MAX_LENGTH; i++)
            {
                var digitFilled = _pin.Length > i;

                Paint digitCirclePaint = null;
                var animator = _digitAnimators[i];

                // No running animation -> set fill alpha by pin status
                if (!animator.IsRunning)
                {
                    // The fill paint is shared by all slots, so its alpha is reset for idle ones.
                    _digitFillPaint.Alpha = 255;
                    if (digitFilled)
                    {
                        digitCirclePaint = _digitFillPaint;
                    }
                }
                // Configure running animator
                else
                {
                    // While fading, the slot is filled at the animated alpha whether or not it
                    // still holds a digit, so fade-outs stay visible.
                    _digitFillPaint.Alpha = (int) animator.AnimatedValue;
                    digitCirclePaint = _digitFillPaint;
                    PostInvalidateOnAnimation(); // Request new frame render
                }

                // Don't draw circle center unless filled
                if (digitCirclePaint != null)
                {
                    canvas.DrawCircle(xOffset, yOffset,      // Center
                                      circleRadius,          // Radius
                                      digitCirclePaint);     // Paint
                }

                // Always draw outer circles
                var digitBorderPaint = _hasError ? _digitErrorBorderPaint : _digitBorderPaint;
                canvas.DrawCircle(xOffset, yOffset,      // Center
                                  circleRadius,          // Radius
                                  digitBorderPaint);     // Paint

                xOffset += circleDiameter + circleSpacing;
            }

            base.OnDraw(canvas);
        }


        public override bool OnCheckIsTextEditor()
        {
            return true;
        }


        public override IInputConnection OnCreateInputConnection(EditorInfo outAttrs)
        {
            // A non-editor BaseInputConnection; the digits themselves are handled in OnKeyUp.
            var inputConnection = new BaseInputConnection(this, false);
            outAttrs.ActionLabel = null;
            outAttrs.InputType = InputTypes.ClassNumber;
            // NoExtractUi keeps the keyboard from replacing the view with its own full-screen edit
            // field, e.g. in landscape.
            outAttrs.ImeOptions = ImeFlags.NoExtractUi;
            return inputConnection;
        }


        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up)
            {
                // Shows the keyboard on release and still passes the event on, so normal click
                // handling runs.
                this.ShowKeyboard(ShowFlags.Implicit);
            }

            return base.OnTouchEvent(e);
        }


        public override bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            // When disabled, or for other keys, the event falls through to the base handling
            // unchanged.
            if (!Enabled || !IsSupportedKeyCode(keyCode))
            {
                return base.OnKeyUp(keyCode, e);
            }

            if (keyCode == Keycode.Del)
            {
                // Removes the last digit; going through the Pin setter fades out its circle and
                // raises PinChanged.
                Pin = Pin.Length > 0 ? Pin.Remove(Pin.Length - 1)
                          : string.Empty;
                return base.OnKeyUp(keyCode, e);
            }

            // A full PIN ignores further digits.
            if (Pin.Length >= MAX_LENGTH)
            {
                return base.OnKeyUp(keyCode, e);
            }

            // Appends the key's digit, e.g. "12" plus the 3 key gives "123".
            Pin += e.Number;
            return base.OnKeyUp(keyCode, e);
        }


        private bool IsSupportedKeyCode(Keycode keycode)
        {
            // Only the top-row digit keys and delete are handled.
            return (keycode == Keycode.Num0 ||
                    keycode == Keycode.Num1 ||
                    keycode == Keycode.Num2 ||
                    keycode == Keycode.Num3 ||
                    keycode == Keycode.Num4 ||
                    keycode == Keycode.Num5 ||
                    keycode == Keycode.Num6 ||
                    keycode == Keycode.Num7 ||
                    keycode == Keycode.Num8 ||
                    keycode == Keycode.Num9 ||
                    keycode == Keycode.Del);
        }

        #endregion
    }
}
