/*
 * A custom login text field built as a ViewGroup that inflates a small hint label, an EditText and
 * a clear button, then measures and positions them itself. The label shows only once text is
 * present, since the hint otherwise sits inside the field, and the clear button shows only while
 * the field is focused and non-empty. It draws its own underline, coloured for error, focus or the
 * default state. Child event handlers are attached when the view joins a window and detached when
 * it leaves, raising TextChanged on each edit and Finished on the IME Go action.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Android.Core.Login.Views
{
    [Register("dorvaLin.android.core.login.views.LoginInputView")]
    public class LoginInputView : ViewGroup
	{
        #region Events

        public event EventHandler TextChanged;
        public event EventHandler Finished;

        #endregion

        #region Constants

        /// <summary>
        /// Underline thickness in points; converted to pixels it also gives the underline stroke
        /// width and the gap kept below the clear button, and it is one of the terms in the
        /// measured height.
        /// </summary>
        private const int LINE_HEIGHT_DP = 1;

        #endregion

        #region Variables

        // Views
        private TextView _hintView;
        private EditText _inputFieldView;
        private ImageButton _clearButton;

        // Data
        private string _hint;

        // State
        private bool _editable = true;
        private bool _passwordVisible;
		private bool _hasError;

		#endregion

		#region Properties

		/// <summary>
		/// The setter calls UpdateFieldState directly, because before the view is attached no
		/// TextChanged handler is subscribed to refresh the label and clear button.
		/// </summary>
		public string Text
        {
            get => _inputFieldView.Text;
            set
            {
                _inputFieldView.Text = value;
                UpdateFieldState();
            }
        }

        /// <summary>
        /// OnMeasure and OnLayout only reserve the top label row when this hint is non-empty.
        /// </summary>
        public string Hint
        {
            get => _hint;
            set
            {
                _hint = value;

                _hintView.Text     = _hint;
                _inputFieldView.Hint = _hint;
            }
        }

        public bool IsPassword
        {
            // Reports a password field only when the input type equals exactly
            // ClassText | TextVariationPassword; any other flags read as false.
            get => _inputFieldView.InputType == (InputTypes.ClassText | InputTypes.TextVariationPassword);
            set
            {
                _inputFieldView.InputType = value ? InputTypes.ClassText | InputTypes.TextVariationPassword : InputTypes.ClassText;
                PasswordVisible = false;
            }
        }

        /// <summary>
        /// True removes the transformation method so the text reads plainly; false installs
        /// password masking. The caret is then moved to the end of the text, or to 0 when there is
        /// none.
        /// </summary>
        public bool PasswordVisible
        {
            get => _passwordVisible;
            set
            {
                _passwordVisible = value;
                SetPasswordReadableState(_passwordVisible);
            }
        }

        /// <summary>
        /// Disabling hides the clear button at once; enabling again does not show it, which is left
        /// to the next UpdateFieldState.
        /// </summary>
        public bool Editable
        {
            get => _editable;
            set
            {
                _editable = value;

                _inputFieldView.Focusable = _editable;
                _inputFieldView.Clickable = _editable;
                if (!_editable)
                {
                    _clearButton.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Invalidate forces OnDraw to run again, so the underline switches to or from the error
        /// colour.
        /// </summary>
        public bool HasError
        {
            get => _hasError;
            set
            {
                _hasError = value;
                this.Invalidate();
            }
        }

		public ImeAction ImeOptions
		{
			get => _inputFieldView.ImeOptions;
			set => _inputFieldView.ImeOptions = value;
		}

		public InputTypes InputType
		{
			get => _inputFieldView.InputType;
			set => _inputFieldView.InputType = value;
		}

		#endregion

		#region Initialization

		/// <summary>
		/// SetWillNotDraw(false) is needed because a ViewGroup skips OnDraw by default, and the
		/// underline would then never be drawn.
		/// </summary>
		public LoginInputView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.SetWillNotDraw(false);
            Init();
        }

        public LoginInputView(Context context) : base(context)
        {
            this.SetWillNotDraw(false);
            Init();
        }

        /// <summary>
        /// Inflating with this view as root attaches the layout's children to it, so the lookups
        /// that follow find them; UpdateFieldState then sets the initial label and button
        /// visibility, and the IME action defaults to Next.
        /// </summary>
        private void Init()
        {
            Inflate(Context, Resource.Layout.Login_InputField, this);

            _hintView       = FindViewById<TextView>(Resource.Id.inputFieldHint);
            _inputFieldView = FindViewById<EditText>(Resource.Id.inputField);
            _clearButton    = FindViewById<ImageButton>(Resource.Id.inputFieldClearButton);

            UpdateFieldState();
            this.ImeOptions = ImeAction.Next;
        }

        #endregion

        #region Methods

        private void SetPasswordReadableState(bool showPassword)
        {
            _inputFieldView.TransformationMethod = !showPassword ? PasswordTransformationMethod.Instance : null;
            _inputFieldView.SetSelection(_inputFieldView?.Text?.Length ?? 0);
        }

        /// <summary>
        /// Example: empty text hides the label (Invisible, not Gone) and puts the hint inside the
        /// field; typing "a" shows the label and clears the in-field hint. The clear button also
        /// needs focus, so it stays hidden for a non-empty field that is not focused.
        /// </summary>
        private void UpdateFieldState()
        {
            if (string.IsNullOrEmpty(_inputFieldView.Text))
            {
                this._hintView.Visibility = ViewStates.Invisible;
                this._inputFieldView.Hint  = Hint;
            }
            else
            {
                this._hintView.Visibility = ViewStates.Visible;
                this._inputFieldView.Hint  = string.Empty;
            }

            this._clearButton.Visibility = _inputFieldView.HasFocus && !string.IsNullOrEmpty(_inputFieldView.Text)
                ? ViewStates.Visible : ViewStates.Gone;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateFieldState();
            TextChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnClearButtonClick(object sender, EventArgs e)
        {
            Text = string.Empty;
        }

        private void OnFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            UpdateFieldState();
            Invalidate();
        }

        private void OnContainerClick(object sender, EventArgs e)
        {
            _inputFieldView.RequestFocus();
        }

        /// <summary>
        /// Pressing dims the button to half opacity, hover to three quarters, and release or hover
        /// exit restores it; the event is always left unhandled so the Click that clears the text
        /// still fires.
        /// </summary>
        private void OnClearButtonTouch(object sender, View.TouchEventArgs e)
        {
            if (e.Event == null)
            {
                e.Handled = false;
                return;
            }

            switch (e.Event.Action)
            {
                case MotionEventActions.HoverEnter:
                {
                    _clearButton.Alpha = 0.75f;
                    break;
                }
                case MotionEventActions.HoverExit:
                {
                    _clearButton.Alpha = 1;
                    break;
                }
                case MotionEventActions.Down:
                {
                    _clearButton.Alpha = 0.5f;
                    break;
                }
                case MotionEventActions.Up:
                {
                    _clearButton.Alpha = 1f;
                    break;
                }
            }

            e.Handled = false;
        }

        /// <summary>
        /// Only the Go action raises Finished; leaving the event unhandled lets the default action,
        /// such as Next moving focus on, still run.
        /// </summary>
        private void OnEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == ImeAction.Go)
            {
                Finished?.Invoke(this, EventArgs.Empty);
            }

            e.Handled = false;
        }

        #endregion

        #region Layout

        /// <summary>
        /// An unspecified width yields a 0 by 0 size. Otherwise the label is narrowed by the clear
        /// button size while that button is visible, and the total height is summed in points from
        /// fixed dimensions rather than from the children's measured heights. Example: with a hint,
        /// a 16 label row, a 40 field, 8 spacing and the 1 line come to 65 points before conversion
        /// to pixels.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified)
            {
                this.SetMeasuredDimension(0, 0);
                return;
            }

            var containerWidth       = MeasureSpec.GetSize(widthMeasureSpec);
            // Reads the visibility UpdateFieldState last set, so the clear button is measured only
            // when it will be laid out.
            var willShowInputClearButton = !(this._clearButton.Visibility == ViewStates.Gone);

            var hintViewWidth = willShowInputClearButton
                ? containerWidth - Context.ConvertPointsToPixels(Dimensions.LoginInputClearButtonSize)
                : containerWidth;

            this._hintView.Measure(
                MeasureSpec.MakeMeasureSpec(hintViewWidth, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(Context.ConvertPointsToPixels(Dimensions.LoginInputTopPlaceholderHeight), MeasureSpecMode.Unspecified)
            );
            this._inputFieldView.Measure(
                MeasureSpec.MakeMeasureSpec(containerWidth, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(Context.ConvertPointsToPixels(Dimensions.LoginInputFieldHeight), MeasureSpecMode.Unspecified)
            );

            if (willShowInputClearButton)
            {
                this._clearButton.Measure(
                    MeasureSpec.MakeMeasureSpec(Context.ConvertPointsToPixels(Dimensions.LoginInputClearButtonSize), MeasureSpecMode.Exactly),
                    MeasureSpec.MakeMeasureSpec(Context.ConvertPointsToPixels(Dimensions.LoginInputClearButtonSize), MeasureSpecMode.Exactly)
                );
            }

            var containerHeight =
                (string.IsNullOrEmpty(Hint) ? 0d : Dimensions.LoginInputTopPlaceholderHeight)
                + Dimensions.LoginInputFieldHeight
                + Dimensions.LoginInputFieldAndLineSpacing
                + LINE_HEIGHT_DP;
            var measuredHeight = Context.ConvertPointsToPixels(containerHeight);

            this.SetMeasuredDimension(containerWidth, measuredHeight);
        }

        /// <summary>
        /// The label sits at the top only when a hint exists, and the field goes directly below it
        /// at full width. The clear button is pinned to the bottom right, raised by the underline
        /// thickness so it overlaps the field's right edge without covering the line.
        /// </summary>
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            int hintVerticalOffset = 0;
            if (!string.IsNullOrEmpty(Hint))
            {
                this._hintView.Layout(0, 0, this._hintView.MeasuredWidth, this._hintView.MeasuredHeight);
                hintVerticalOffset = this._hintView.MeasuredHeight;
            }

            this._inputFieldView.Layout(0, hintVerticalOffset, this._inputFieldView.MeasuredWidth, hintVerticalOffset + this._inputFieldView.MeasuredHeight);

            if (this._clearButton.Visibility == ViewStates.Visible)
            {
                var x = right - left;
                var y = bottom - top;
                var bottomPadding = Context.ConvertPointsToPixels(LINE_HEIGHT_DP);
                this._clearButton.Layout(x - this._clearButton.MeasuredWidth, y - this._clearButton.MeasuredHeight - bottomPadding, x, y - bottomPadding);
            }
        }

        /// <summary>
        /// Colour precedence is error first, then focus, then the default line colour; the line
        /// runs along the last pixel row of the canvas.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            var lineColor = Colors.LoginInputLineColor;
            if (this.HasError)
            {
                lineColor = Colors.AppControlInputErrorColor;
            }
            else if (this._inputFieldView.IsFocused)
            {
                lineColor = Colors.AppControlInputLineFocusedColor;
            }

            var paint = new Paint
            {
                Color       = lineColor.ToAndroidColor(),
                StrokeWidth = Context.ConvertPointsToPixels(LINE_HEIGHT_DP)
            };

            canvas.DrawLine(0, canvas.Height - 1, canvas.Width, canvas.Height - 1, paint);
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Subscribing here and unsubscribing in OnDetachedFromWindow keeps exactly one
        /// subscription per handler each time the view is attached; the caret is moved to the end
        /// of any text set before attachment.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            this.Click                        += OnContainerClick;
            this._inputFieldView.TextChanged  += OnTextChanged;
            this._inputFieldView.FocusChange  += OnFocusChange;
            this._inputFieldView.EditorAction += OnEditorAction;
            this._inputFieldView.SetSelection(this._inputFieldView?.Text?.Length ?? 0);

            this._clearButton.Click += OnClearButtonClick;
            this._clearButton.Touch += OnClearButtonTouch;
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            this.Click                        -= OnContainerClick;
            this._inputFieldView.TextChanged  -= OnTextChanged;
            this._inputFieldView.FocusChange  -= OnFocusChange;
            this._inputFieldView.EditorAction -= OnEditorAction;

            this._clearButton.Click -= OnClearButtonClick;
            this._clearButton.Touch -= OnClearButtonTouch;
        }

        #endregion
    }
}
