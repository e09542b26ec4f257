/*
 * Lays out one form field: a caption, a watermark copy of the caption that floats, an editable
 * value and a read-only value label, an underline, action buttons, an optional custom value
 * presenter and an optional view below the value. Focus changes on the inner editor set IsInFocus,
 * recompute visibilities and switch the underline and caption state. HasValue changes animate the
 * watermark between its resting spot and the caption spot while focused; otherwise they only
 * refresh visibilities. A non-null ClickCommand makes the field non-editable, so the container
 * takes clicks and focus itself. Each action button binds to its view model through MvvmCross and
 * runs the container's BeforeAction before its own command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Android.Core.Views.Custom
{
    /// <summary>
    /// Registers the class with Java under this name, so layout XML can reference it.
    /// </summary>
    [Register("dorvaLin.android.core.views.custom.FieldValueAndLabelContainer")]
	public class FieldValueAndLabelContainer : LinearLayout, ValueAnimator.IAnimatorUpdateListener
    {
        /// <summary>
        /// Delay in milliseconds before the underline switches to its focused look after the editor
        /// gains focus.
        /// </summary>
        private const int ANIMATION_DELAY = 150;
        /// <summary>
        /// Duration in milliseconds of the combined translate and scale animation of the watermark
        /// caption.
        /// </summary>
        private const int ANIMATION_DURATION = 250;
        
        /// <summary>
        /// When true, focus and the keyboard go to the inner editor. When false, the container
        /// itself is clickable and takes focus. Only SetEditable changes it.
        /// </summary>
        private bool _editable = true;

        /// <summary>
        /// When false, the caption is Gone, the watermark is never shown and the HasValue animation
        /// is skipped.
        /// </summary>
        private bool _isCaptionVisibleByDefinition = true;
        /// <summary>
        /// Set by AddCustomValuePresenter and never cleared. It makes OnRequestFocusInDescendants
        /// refuse focus, and SetValueVisibilities toggles the presenter container instead of the
        /// editor and label.
        /// </summary>
        private bool _hasCustomValuePresenter;
        /// <summary>
        /// Once set by RemoveCaption, every visibility refresh hides both caption views with Gone.
        /// </summary>
        private bool _captionRemoved;
        private string _caption;

        /// <summary>
        /// Pixel text sizes read right after inflation. The animations scale the watermark between
        /// these two sizes, and ResetAnimatedValues restores them.
        /// </summary>
        private float _captionViewOriginalTextSize;
        private float _captionWatermarkViewOriginalTextSize;
        private TextView _captionView;
        private TextView _captionWatermarkView;
        private InputLineView _inputUnderline;
        private ViewGroup _aboveLineActionButtonContainerView;
        private ViewGroup _nextToLineActionButtonContainerView;
        private ViewGroup _customValuePresenterContainer;

        private bool _isInFocus;
        private bool _hasValue;
        private IList<FieldActionButtonViewModel> _actionButtons;
        private ICommand _clickCommand;
        private FieldState _fieldState;

        private View _belowValueView;

        /// <summary>
        /// The underline is told about focus only when the value actually changes.
        /// </summary>
        protected bool IsInFocus
        {
            get => _isInFocus;
            set
            {
                if (_isInFocus != value)
                {
                    _isInFocus = value;
                    _inputUnderline.SetFocusState(_isInFocus);
                }
            }
        }

        public FieldValueEditText ValueView { get; private set; }
        public TextView ValueLabelView { get; private set; }
        public SublabelView SublabelView { get; private set; }

        /// <summary>
        /// Setting the same value does nothing. Otherwise the previous value is passed on so
        /// UpdateCaptionPosition can choose the animation direction.
        /// </summary>
        public bool HasValue
        {
            get => _hasValue;
            set
            {
                if (_hasValue == value)
                {
                    return;
                }

                var previousHasValue = _hasValue;
                _hasValue = value;
                UpdateCaptionPosition(previousHasValue);
            }
        }
        
        public FieldValueAndLabelContainer (Context context) : base (context) {
            Init();
        }
        
        public FieldValueAndLabelContainer (Context context, IAttributeSet attributes) : base (context, attributes) {
            Init();
        }

        /// <summary>
        /// A null or non-positive length leaves the editor's filters untouched. A positive length
        /// replaces the whole filter array with a single length filter, so any filter set earlier
        /// is dropped.
        /// </summary>
        public void SetMaxLength(int? maxLength)
        {
            if (maxLength.HasValue && maxLength.Value > 0)
            {
                var inputFilter = new InputFilterLengthFilter(maxLength.Value);
                ValueView.SetFilters(new IInputFilter[] { inputFilter });
            }
        }
        /// <summary>
        /// Flags are OR-ed onto the number class. For example, signAllowed true and
        /// decimalSeparatorAllowed false gives ClassNumber | NumberFlagSigned.
        /// </summary>
        public void SwitchToNumberInputType(bool signAllowed, bool decimalSeparatorAllowed)
        {
            var inputType = InputTypes.ClassNumber;
            if (signAllowed)
            {
                inputType |= InputTypes.NumberFlagSigned;
            }

            if (decimalSeparatorAllowed)
            {
                inputType |= InputTypes.NumberFlagDecimal;
            }
            
            ValueView.InputType = inputType;
        }

        /// <summary>
        /// Both the editor and the read-only label get multiline settings and top gravity, so the
        /// label wraps the same way the editor does while they swap visibility.
        /// </summary>
        public void SwitchToMultilineTextInputType()
        {
            ValueView.InputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine;
            ValueView.SetSingleLine(false);
            ValueView.Gravity = GravityFlags.Top;
            
            ValueLabelView.InputType = InputTypes.TextFlagMultiLine;
            ValueLabelView.SetSingleLine(false);
            ValueLabelView.Gravity = GravityFlags.Top;
        }

        /// <summary>
        /// Hides both value views and makes the field non-editable. It then re-anchors the
        /// underline below the presenter container, but only when the underline sits in a
        /// RelativeLayout.
        /// </summary>
        public void AddCustomValuePresenter(View valuePresenterView)
        {
            ValueView.Visibility = ViewStates.Gone;
            ValueLabelView.Visibility = ViewStates.Gone;
            _hasCustomValuePresenter = true;
            SetEditable(false);
            
            _customValuePresenterContainer.AddView(valuePresenterView);

            if (_inputUnderline.LayoutParameters is RelativeLayout.LayoutParams underlineLayoutParams)
            {
                underlineLayoutParams.RemoveRule(LayoutRules.Below);
                underlineLayoutParams.AddRule(LayoutRules.Below, Resource.Id.CustomValuePresenterContainer);
            }
        }

        /// <summary>
        /// Order matters: the layout must be inflated before StoreViews can find the children, and
        /// the views must be stored before their text sizes can be read.
        /// </summary>
        private void Init()
        {
            Orientation = global::Android.Widget.Orientation.Horizontal;
            Inflate(Context, Resource.Layout.Widget_Field_Common_LabelAndValueContainer, this);
            StoreViews();
            StoreCaptionTextSizes();

            SetEditable(true);
        }

        /// <summary>
        /// Handlers are attached here and removed in OnDetachedFromWindow, so each attach/detach
        /// cycle leaves exactly one subscription.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
        
            Click += OnClick;
            if (ValueView != null)
            {
                ValueView.FocusChange += EditorOnFocusChange;
            }
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            
            Click -= OnClick;
            if (ValueView != null)
            {
                ValueView.FocusChange -= EditorOnFocusChange;
            }
        }

        public bool ShouldRequestFocusOnActionButtonFired { get; set; }

        /// <summary>
        /// Editable: not clickable, but focusable in touch mode, so a tap reaches the editor.
        /// Non-editable: clickable, and focusable but not in touch mode. AfterDescendants lets the
        /// container take focus only when no descendant accepts it.
        /// </summary>
        private void SetEditable(bool editable)
        {
            _editable = editable;
            Clickable = !editable;
            Focusable = true;
            FocusableInTouchMode = editable;
            DescendantFocusability = DescendantFocusability.AfterDescendants;
        }

        /// <summary>
        /// A non-editable container is not focusable in touch mode. So on finger-down it asks for
        /// focus through RequestFocusFromTouch, which allows exactly that case.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent motionEvent)
        {
            if (!_editable)
            {
                if (motionEvent.ActionMasked == MotionEventActions.Down)
                {
                    RequestFocusFromTouch();
                }
            }
            
            return base.OnTouchEvent(motionEvent);
        }

        /// <summary>
        /// When the non-editable container gains focus, the keyboard of a previously focused editor
        /// is closed.
        /// </summary>
        protected override void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect)
        {
            if (gainFocus && !_editable)
            {
                Context.HideKeyboardOnWindow(WindowToken);
            }

            base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
        }

        private void OnClick(object sender, EventArgs eventArgs)
        {
            ClickCommand?.Execute(null);
        }

        /// <summary>
        /// On focus the cursor moves to the end of the text (0 when the text is null). The caption
        /// is selected at once, while the underline waits ANIMATION_DELAY. On losing focus, both
        /// switch back immediately.
        /// </summary>
        private void EditorOnFocusChange(object sender, FocusChangeEventArgs eventArgs)
        {
            if (eventArgs.HasFocus)
            {
                IsInFocus = true;
                SetVisibilities();

                ValueView.SetSelection(ValueView.Text?.Length ?? 0);

                PostDelayed(SwitchLineToFocused, ANIMATION_DELAY);
                SwitchCaptionToFocused();
            }
            else
            {
                IsInFocus = false;
                SetVisibilities();

                SwitchLineToUnfocused();
                SwitchCaptionToUnfocused();
            }
        }
        /// <summary>
        /// Returning false for a custom presenter or a non-editable field leaves focus on the
        /// container itself, through AfterDescendants. The editor is made visible before
        /// RequestFocus because an invisible view cannot take focus. The keyboard is shown only if
        /// focus succeeded.
        /// </summary>
        protected override bool OnRequestFocusInDescendants(int direction, Rect previouslyFocusedRect)
        {
            if (_hasCustomValuePresenter || !_editable)
            {
                return false;
            }
            
            if (ValueView == null || ValueLabelView == null)
            {
                return false;
            }

            ValueView.Visibility = ViewStates.Visible;
            ValueLabelView.Visibility = ViewStates.Invisible;

            var result = ValueView.RequestFocus();
            if (result)
            {
                ValueView.ShowKeyboard();
            }

            return result;
        }

        private void SwitchLineToFocused()
        {
            _inputUnderline.SwitchToFocusedState();
        }

        /// <summary>
        /// The selected state lets a state-list text color on the caption change its look while
        /// focused.
        /// </summary>
        private void SwitchCaptionToFocused()
        {
            _captionView.Selected = true;
        }

        private void SwitchLineToUnfocused()
        {
            _inputUnderline.SwitchToNormalState();
        }

        private void SwitchCaptionToUnfocused()
        {
            _captionView.Selected = false;
        }

        /// <summary>
        /// Looks up children of the inflated layout by id. An id the layout lacks leaves that field
        /// null.
        /// </summary>
        private void StoreViews()
        {
            _captionView = FindViewById<TextView>(Resource.Id.Caption);
            _captionWatermarkView = FindViewById<TextView>(Resource.Id.CaptionWatermark);
            ValueView = FindViewById<FieldValueEditText>(Resource.Id.Value);
            ValueLabelView = FindViewById<TextView>(Resource.Id.ValueLabel);

            _aboveLineActionButtonContainerView = FindViewById<LinearLayout>(Resource.Id.AboveLineActionButtonContainer);
            _nextToLineActionButtonContainerView = FindViewById<LinearLayout>(Resource.Id.NextToLineActionButtonContainer);
            _customValuePresenterContainer = FindViewById<LinearLayout>(Resource.Id.CustomValuePresenterContainer);
            _inputUnderline = FindViewById<InputLineView>(Resource.Id.InputLine);
            
            SublabelView = FindViewById<SublabelView>(Resource.Id.SublabelView);
        }

        private void StoreCaptionTextSizes()
        {
            _captionViewOriginalTextSize = _captionView.TextSize;
            _captionWatermarkViewOriginalTextSize = _captionWatermarkView.TextSize;
        }

        /// <summary>
        /// The animation runs only when focused and the caption is allowed. A previous value of
        /// true means the value was cleared, so the watermark moves down. False means a value
        /// appeared, so it moves up. Every other case is a plain visibility refresh.
        /// </summary>
        private void UpdateCaptionPosition(bool previousHasValue)
        {
            if (IsInFocus && IsCaptionVisibleByDefinition)
            {
                if (previousHasValue)
                {
                    PlayCaptionAnimationDown();
                }
                else
                {
                    PlayCaptionAnimationUp();
                }
            }
            else
            {
                SetVisibilities();
            }
        }

        /// <summary>
        /// Moves the watermark from 0 to the caption's offset and changes its text size from the
        /// watermark size to the caption size. SetVisibilities at the end swaps in the real
        /// caption, and ResetAnimatedValues puts the watermark back.
        /// </summary>
        private void PlayCaptionAnimationUp()
        {
            var animatorY = CaptionWatermarkAnimatorTranslate(0, CalculateEndPosition());
            var animatorScale = CaptionWatermarkAnimatorScale(_captionWatermarkViewOriginalTextSize, _captionViewOriginalTextSize);
            var animatorSet = CreateAnimatorSet(animatorY, animatorScale);
            animatorSet.AnimationEnd += EventOnAnimation;
            animatorSet.AnimationEnd += UnregisterFromAnimation;

            animatorSet.Start();
        }

        /// <summary>
        /// The height is scaled by the ratio of the text sizes, and the int cast truncates toward
        /// zero. For example, a height of 60 with a 30px caption and a 45px watermark gives -60 *
        /// (30/45) = -40.
        /// </summary>
        private int CalculateEndPosition()
        {
            return (int)(-_captionWatermarkView.Height * (_captionViewOriginalTextSize / _captionWatermarkViewOriginalTextSize));
        }

        /// <summary>
        /// Reverse of the upward animation. Visibilities are recomputed when it starts rather than
        /// when it ends, so the watermark is shown while it travels down to its resting spot.
        /// </summary>
        private void PlayCaptionAnimationDown()
        {
            var animatorY = CaptionWatermarkAnimatorTranslate(CalculateEndPosition(), 0);
            var animatorScale = CaptionWatermarkAnimatorScale(_captionViewOriginalTextSize, _captionWatermarkViewOriginalTextSize);
            var animatorSet = CreateAnimatorSet(animatorY, animatorScale);
            animatorSet.AnimationStart += EventOnAnimation;
            animatorSet.AnimationEnd += UnregisterFromAnimation;

            animatorSet.Start();
        }

        /// <summary>
        /// Animates the watermark's translationY property by name from start to end, in pixels.
        /// </summary>
        private ObjectAnimator CaptionWatermarkAnimatorTranslate(float startPosition, float endPosition)
        {
            return ObjectAnimator.OfFloat(_captionWatermarkView, "translationY", startPosition, endPosition);
        }

        /// <summary>
        /// Text size is not animated by property name. Each frame's value goes to
        /// OnAnimationUpdate, because this container is the update listener.
        /// </summary>
        private ValueAnimator CaptionWatermarkAnimatorScale(float startSize, float endSize)
        {
            var animatorScale = ValueAnimator.OfFloat(startSize, endSize);
            animatorScale.AddUpdateListener(this);
            return animatorScale;
        }

        /// <summary>
        /// Both animators run in parallel over ANIMATION_DURATION with a decelerating curve.
        /// </summary>
        private static AnimatorSet CreateAnimatorSet(Animator animatorY, Animator scaleAnimator)
        {
            var animatorSet = new AnimatorSet();
            animatorSet.PlayTogether(animatorY, scaleAnimator);
            animatorSet.SetDuration(ANIMATION_DURATION);
            animatorSet.SetInterpolator(new DecelerateInterpolator());
            return animatorSet;
        }

        private void EventOnAnimation(object sender, EventArgs e)
        {
            SetVisibilities();
        }

        /// <summary>
        /// Removes the EventOnAnimation handler from both events, whichever one it was added to,
        /// and then removes itself, so the finished set holds no handlers of this container.
        /// Removing a handler that was never added has no effect.
        /// </summary>
        private void UnregisterFromAnimation(object sender, EventArgs e)
        {
            var animator = (Animator)sender;
            animator.AnimationStart -= EventOnAnimation;
            animator.AnimationEnd -= EventOnAnimation;
            animator.AnimationEnd -= UnregisterFromAnimation;
        }

        /// <summary>
        /// Runs on every frame of the scale animator. It uses pixel units to match the TextSize
        /// values stored by StoreCaptionTextSizes.
        /// </summary>
        public void OnAnimationUpdate(ValueAnimator animation)
        {
            var value = (float) animation.AnimatedValue;
            _captionWatermarkView.SetTextSize(ComplexUnitType.Px, value);
        }

        /// <summary>
        /// The central refresh, called from most setters and from focus and animation events. It is
        /// virtual so subclasses can add their own visibility rules.
        /// </summary>
        protected virtual void SetVisibilities()
        {
            SetValueVisibilities();
            SetCaptionVisibilities();
        }

        /// <summary>
        /// With a custom presenter, the container is Invisible rather than Gone when there is no
        /// value, so it keeps its space. Otherwise the editor shows only when focused and editable,
        /// and the label shows in every other case. Invisible keeps the other view's slot in the
        /// layout.
        /// </summary>
        private void SetValueVisibilities()
        {
            if (_hasCustomValuePresenter)
            {
                if (HasValue)
                {
                    _customValuePresenterContainer.Visibility = ViewStates.Visible;
                }
                else
                {
                    _customValuePresenterContainer.Visibility = ViewStates.Invisible;
                }
            }
            else
            {
                if (IsInFocus && _editable)
                {
                    ValueView.Visibility = ViewStates.Visible;
                    ValueLabelView.Visibility = ViewStates.Invisible;
                }
                else
                {
                    ValueLabelView.Visibility = ViewStates.Visible;
                    ValueView.Visibility = ViewStates.Invisible;
                }
            }
        }

        private void SetCaptionVisibilities()
        {
            if (_captionRemoved)
            {
                RemoveCaptions();
            }
            else
            {
                ShowTheProperCaptionView();
            }
        }

        private void RemoveCaptions()
        {
            _captionWatermarkView.Visibility = ViewStates.Gone;
            _captionView.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// When focused, the live editor text decides, because HasValue may lag behind typing. When
        /// not focused, HasValue decides. If the caption is not allowed by definition, the
        /// watermark is never Visible and the caption is Gone.
        /// </summary>
        private void ShowTheProperCaptionView()
        {
            ResetAnimatedValues();

            if (IsInFocus ? string.IsNullOrEmpty(ValueView.Text) : !HasValue)
            {
                _captionWatermarkView.Visibility = IsCaptionVisibleByDefinition ? ViewStates.Visible : ViewStates.Invisible;
                _captionView.Visibility = IsCaptionVisibleByDefinition ? ViewStates.Invisible : ViewStates.Gone;
            }
            else
            {
                _captionWatermarkView.Visibility = ViewStates.Invisible;
                _captionView.Visibility = IsCaptionVisibleByDefinition ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        /// <summary>
        /// Clears any size or offset left by a running or finished animation before the
        /// visibilities are chosen.
        /// </summary>
        private void ResetAnimatedValues()
        {
            _captionWatermarkView.SetTextSize(ComplexUnitType.Px, _captionWatermarkViewOriginalTextSize);
            _captionWatermarkView.TranslationY = 0f;

            _captionView.SetTextSize(ComplexUnitType.Px, _captionViewOriginalTextSize);
            _captionView.TranslationY = 0;
        }

        /// <summary>
        /// Propagates the enabled flag to every descendant before setting it on the container
        /// itself.
        /// </summary>
        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                SetEnabledForChildren(this, value);
                base.Enabled = value;
            }
        }

        /// <summary>
        /// Setting the same state does nothing. Otherwise the caption, sublabel and underline are
        /// recolored.
        /// </summary>
        public FieldState FieldState
        {
            get => _fieldState;
            set
            {
                if (value == _fieldState)
                {
                    return;
                }

                _fieldState = value;
                HandleStateChange();
            }
        }

        private void HandleStateChange()
        {
            HandleCaptionFieldStateChange();
            HandleInputLineStateChange();
        }

        /// <summary>
        /// Warning and Error each get their own selector, and any other state uses the default
        /// caption selector.
        /// </summary>
        private ColorStateList GetCaptionAndSublabelColorStateList()
        {
            if (_fieldState == FieldState.Warning)
            {
                return GetColorStateList(Resource.Color.FieldWidgetTextWarningStateSelector);
            }
            else if (_fieldState == FieldState.Error)
            {
                return GetColorStateList(Resource.Color.FieldWidgetTextErrorStateSelector);
            }
            else
            {
                return GetColorStateList(Resource.Color.FieldWidgetCaptionTextSelector);
            }
        }

        private void HandleCaptionFieldStateChange()
        {
            var colorStateList = GetCaptionAndSublabelColorStateList();
            _captionView.SetTextColor(colorStateList);
            SublabelView.SetTextColor(colorStateList);
        }

        /// <summary>
        /// Below API 23 the theme-less overload is used. From API 23 the theme-aware overload
        /// resolves theme attributes inside the selector.
        /// </summary>
        private ColorStateList GetColorStateList(int colorId)
        {
            if ((int)Build.VERSION.SdkInt < 23)
            {
                return Resources.GetColorStateList(colorId);
            }
            else
            {
                return Resources.GetColorStateList(colorId, Context.Theme);
            }
        }

        private void HandleInputLineStateChange()
        {
            _inputUnderline.FieldState = _fieldState;
        }

        /// <summary>
        /// Depth-first: a nested group's children are updated before the group itself.
        /// </summary>
        private void SetEnabledForChildren(ViewGroup root, bool value)
        {
            for (var i = 0; i < root.ChildCount; i++)
            {
                var child = root.GetChildAt(i);

                if (child is ViewGroup group)
                {
                    SetEnabledForChildren(group, value);
                }

                child.Enabled = value;
            }
        }

        /// <summary>
        /// Only sets the flag. Nothing changes on screen until the next SetVisibilities call, for
        /// example from the Caption or ClickCommand setter.
        /// </summary>
        public void RemoveCaption()
        {
            _captionRemoved = true;
        }

        /// <summary>
        /// A null view or a missing container does nothing. A view set earlier is removed first. An
        /// id below zero is replaced with a generated one so the sublabel can anchor to it. The new
        /// view is placed below the underline, aligned to its edges, and the sublabel is moved
        /// below the new view.
        /// </summary>
        public void SetViewBelowValue(View belowValueView)
        {
            if (belowValueView == null)
            {
                return;
            }
            
            var parent = FindViewById<RelativeLayout>(Resource.Id.container);
            if (parent == null)
            {
                return;
            }

            if (_belowValueView != null)
            {
                parent.RemoveView(_belowValueView);
            }

            _belowValueView = belowValueView;

            if (belowValueView.Id < 0)
            {
                belowValueView.Id = GenerateViewId();
            }
            
            var layoutParams = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            layoutParams.AddRule(LayoutRules.Below, Resource.Id.InputLine);
            layoutParams.AddRule(LayoutRules.AlignLeft, Resource.Id.InputLine);
            layoutParams.AddRule(LayoutRules.AlignRight, Resource.Id.InputLine);
            parent.AddView(belowValueView, layoutParams);

            if (SublabelView?.LayoutParameters is RelativeLayout.LayoutParams sublabelLayoutParams)
            {
                sublabelLayoutParams.RemoveRule(LayoutRules.Below);
                sublabelLayoutParams.AddRule(LayoutRules.Below, belowValueView.Id);
            }
        }

        /// <summary>
        /// Each assignment clears both containers and rebuilds them, and null leaves them empty.
        /// AboveTheLine buttons go above the line; every other type goes next to it. Every button
        /// gets this container's BeforeAction.
        /// </summary>
        public IList<FieldActionButtonViewModel> ActionButtons
        {
            get => _actionButtons;
            set
            {
                _actionButtons = value;

                _aboveLineActionButtonContainerView.RemoveAllViews();
                _nextToLineActionButtonContainerView.RemoveAllViews();

                if (_actionButtons == null)
                {
                    return;
                }

                foreach (var actionButtonViewModel in _actionButtons)
                {
                    var actionButton = new FieldValueAndLabelContainerActionButton(Context);
                    actionButton.SetBindings(actionButtonViewModel);

                    if (actionButtonViewModel.Type == ActionButtonType.AboveTheLine)
                    {
                        _aboveLineActionButtonContainerView.AddView(actionButton);
                    }
                    else
                    {
                        _nextToLineActionButtonContainerView.AddView(actionButton);
                    }

                    actionButton.BeforeAction = new SimpleCommand(BeforeAction);
                }
            }
        }

        /// <summary>
        /// Runs before each action button's command. When the field is editable and the flag is
        /// set, it focuses the field first.
        /// </summary>
        private void BeforeAction()
        {
            if (_editable && ShouldRequestFocusOnActionButtonFired)
            {
                RequestFocus();
            }
        }

        /// <summary>
        /// Always refreshes visibilities, even when the value is unchanged.
        /// </summary>
        public bool IsCaptionVisibleByDefinition
        {
            get => _isCaptionVisibleByDefinition;
            set
            {
                _isCaptionVisibleByDefinition = value;
                SetVisibilities();
            }
        }

        /// <summary>
        /// A non-null command makes the field non-editable and routes taps through OnClick. Setting
        /// null restores editing.
        /// </summary>
        public ICommand ClickCommand
        {
            get => _clickCommand;
            set
            {
                _clickCommand = value;
                SetEditable(_clickCommand == null);
                SetVisibilities();
            }
        }

        /// <summary>
        /// The same text goes to both the caption and the watermark, because they swap places
        /// during the animation.
        /// </summary>
        public string Caption
        {
            get => _caption;
            set
            {
                _caption = value;

                _captionView.Text = value;
                _captionWatermarkView.Text = value;

                SetVisibilities();
            }
        }
    }

    /// <summary>
    /// An ImageView action button whose icon, command, enabled state and visibility are bound to a
    /// FieldActionButtonViewModel. Its look comes from the theme attribute passed to the base
    /// constructor.
    /// </summary>
    public class FieldValueAndLabelContainerActionButton: ImageView, IBindingOwnerView, IMvxBindingContextOwner, IMvxLayoutInflater
    {
        public FieldValueAndLabelContainerActionButton(Context context) : base(context, null, Resource.Attribute.FieldValueAndLabelContainerActionButtonStyleAttribute)
        {
        }

        private ICommand _clickCommand;

        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Casts Context to an Activity, so it throws InvalidCastException if the button was
        /// created with any other context.
        /// </summary>
        public LayoutInflater LayoutInflater => ((global::Android.App.Activity)Context).LayoutInflater;

        /// <summary>
        /// A null command makes the button non-clickable and detaches the handler. For a non-null
        /// command, the handler is removed before it is added, so repeated assignments leave a
        /// single subscription.
        /// </summary>
        public ICommand ClickCommand
        {
            get => _clickCommand;
            set
            {
                _clickCommand = value;

                if (value == null)
                {
                    Clickable = false;
                    Click -= DoCommand;
                }
                else
                {
                    Click -= DoCommand;
                    Click += DoCommand;
                }
            }
        }

        /// <summary>
        /// Set by the container. DoCommand executes it before the bound command.
        /// </summary>
        public ICommand BeforeAction { private get; set; }

        private void DoCommand(object sender, EventArgs e)
        {
            BeforeAction.Execute(null);
            _clickCommand.Execute(null);
        }

        /// <summary>
        /// The binding context uses this button as its owner. DrawableName is bound by string name,
        /// and Visibility is bound through the "Visibility" converter. Nothing takes effect until
        /// Apply.
        /// </summary>
        public virtual void SetBindings(FieldActionButtonViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var bindingSet = this.CreateBindingSet<FieldValueAndLabelContainerActionButton, FieldActionButtonViewModel>();

            bindingSet.Bind(this).For("DrawableName").To(vm => vm.Icon);
            bindingSet.Bind(this).For(v => v.ClickCommand).To(vm => vm.ExecuteCommand);
            bindingSet.Bind(this).For(v => v.Enabled).To(vm=>vm.Enabled);
            bindingSet.Bind(this).For(v => v.Visibility).To(vm => vm.Visibility).WithConversion("Visibility");
            bindingSet.Apply();
        }

        /// <summary>
        /// Clears the click handler and all bindings. After reattaching, the button stays unbound
        /// unless SetBindings is called again.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            Click -= DoCommand;
            BindingContext?.ClearAllBindings();
            base.OnDetachedFromWindow();
        }

        /// <summary>
        /// A disabled button is tinted with the disabled color. Enabling it removes the tint.
        /// </summary>
        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                if (value)
                {
                    ClearColorFilter();
                }
                else
                {
                    SetColorFilter(DorvaLin.Core.Base.Resource.Colors.FieldWidgetActionButtonDisabledTintColor.ToAndroidColor());
                }

                base.Enabled = value;
            }
        }
    }
}
