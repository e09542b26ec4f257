/*
 * Renders a slider field made of a SeekBar, its own caption and sublabel, and the base view's
 * value container, which shows the value right-aligned and also accepts typed input through its
 * value editor. View-model values arrive through one-way bindings into properties whose setters
 * push them straight into the SeekBar, its tint and the value width. User drags travel the other
 * way: while the view is attached to a window, the SeekBar listener turns progress and touch
 * events into the bound commands. A flag raised around programmatic progress updates keeps those
 * updates from being echoed back as user input.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Java.Lang;
using Cirrious.MvvmCross.Binding;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Slider;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Widget.View;
using FormStyle = DorvaLin.Core.Framework.Form.FormStyle;
using FormState = DorvaLin.Core.DSL.Model.Form.FormState;
using ICommand = System.Windows.Input.ICommand;
using Math = System.Math;

namespace DorvaLin.Android.Core.Views.Widget.Field.Edit
{
    [WidgetViewFor(typeof(SliderFieldViewModel), FormState.Read, FormStyle.Default)]
    class SliderFieldEditView : BaseDirectlyEditableFieldEditView<SliderFieldViewModel>
    {
        /// <summary>
        /// Adapts SeekBar's Java listener interface to three delegates, deriving from
        /// Java.Lang.Object so Android can hold it. The fromUser flag is dropped, so programmatic
        /// changes also reach the progress delegate, and the owner has to filter them.
        /// </summary>
        private class SliderFieldSeekBarChangeListener : Java.Lang.Object, SeekBar.IOnSeekBarChangeListener
        {
            private readonly Action<int> _progressChangeAction;
            private readonly Action _trackingStartedAction;
            private readonly Action _trackingStoppedAction;

            public SliderFieldSeekBarChangeListener(Action<int> progressChangeAction, Action trackingStartedAction, Action trackingStoppedAction)
            {
                _progressChangeAction = progressChangeAction;
                _trackingStartedAction = trackingStartedAction;
                _trackingStoppedAction = trackingStoppedAction;
            }

            public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
            {
                _progressChangeAction(progress);
            }

            public void OnStartTrackingTouch(SeekBar seekBar)
            {
                _trackingStartedAction();
            }

            public void OnStopTrackingTouch(SeekBar seekBar)
            {
                _trackingStoppedAction();
            }
        }

        // ============================================================================================================
        // Fields
        // ============================================================================================================
        private readonly SeekBar _seekBarView;
        private readonly TextView _captionView;
        private readonly SublabelView _sublabelView;
        /// <summary>
        /// True only while UpdateSliderPosition assigns Progress. OnSliderProgressChanged checks it
        /// to drop the resulting callback.
        /// </summary>
        private bool _sliderPositionChangedProgrammatically;
        private int _sliderPosition;
        private int _sliderMaxPosition;
        private Color _sliderColor;
        private string _longestFormattedValue;
        private FieldState _fieldState;

        // ============================================================================================================
        // FieldEditView
        // ============================================================================================================
        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                // Disabling the view also disables the seek bar, value container and caption, so
                // none of them accepts input on its own.
                _seekBarView.Enabled = value;
                ValueLabelContainerView.Enabled = value;
                _captionView.Enabled = value;

                base.Enabled = value;
            }
        }

        // ============================================================================================================
        // Properties
        // ============================================================================================================
        public int SliderPosition
        {
            get { return _sliderPosition; }
            // A position set here, for example by the binding, moves the thumb without executing
            // UpdateSliderPositionCommand, because UpdateSliderPosition raises the guard flag.
            set
            {
                _sliderPosition = value;
                UpdateSliderPosition();
            }
        }

        public int SliderMaxPosition
        {
            get { return _sliderMaxPosition; }
            // SeekBar clamps Progress to Max. With Max at 50, a pushed position of 80 shows as 50
            // and stays there after Max is raised, unless the position is pushed again. The null
            // check covers FindViewById finding no seek bar.
            set
            {
                _sliderMaxPosition = value;

                if (_seekBarView != null)
                {
                    _seekBarView.Max = value;
                }
            }
        }

        public Color SliderColor
        {
            get { return _sliderColor; }
            set
            {
                _sliderColor = value;

                // The color actually shown also depends on InputState; see UpdateSliderColor.
                UpdateSliderColor();
            }
        }

        public ICommand SlidingStartedCommand
        {
            get;
            set;
        }

        public ICommand SlidingFinishedCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Receives the raw SeekBar progress, and only for changes that were not set
        /// programmatically.
        /// </summary>
        public DorvaLin.Core.Framework.Common.Executable.ICommand<int> UpdateSliderPositionCommand
        {
            get;
            set;
        }

        public string LongestFormattedValue
        {
            get { return _longestFormattedValue; }
            set
            {
                _longestFormattedValue = value;
                // Recomputes the value container's width whenever the longest formatted text
                // changes.
                UpdateValueWidth();
            }
        }

        public FieldState FieldState
        {
            get { return _fieldState; }
            set
            {
                _fieldState = value;
                UpdateFieldState();
            }
        }

        protected override int LayoutResourceId { get; } = Resource.Layout.Widget_Field_SliderField_Edit;

        // ============================================================================================================
        // Creator
        // ============================================================================================================
        public SliderFieldEditView(Context context) : base(context)
        {
            // The caption and sublabel found here take the place of the container's own, which are
            // hidden or removed below. The caption and sublabel binding overrides target these
            // views.
            _captionView = FindViewById<TextView>(Resource.Id.Caption);
            _seekBarView = FindViewById<SeekBar>(Resource.Id.seekBar);
            _sublabelView = FindViewById<SublabelView>(Resource.Id.sublabelView);

            ValueLabelContainerView.ValueLabelView.Gravity = GravityFlags.Right;
            ValueLabelContainerView.ValueView.Gravity = GravityFlags.Right;
            ValueLabelContainerView.SublabelView.Visibility = ViewStates.Gone;
            ValueLabelContainerView.RemoveCaption();
        }

        protected override void CaptionBinding(Cirrious.MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<BaseFieldEditView, SliderFieldViewModel> set)
        {
            set.Bind(_captionView).For(v => v.Text).To(vm => vm.Title).OneWay();
        }

        protected override void CaptionIsVisibleBinding(Cirrious.MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<BaseFieldEditView, SliderFieldViewModel> set)
        {
            set.Bind(_captionView).For(t => t.Visibility).To(vm => vm.IsCaptionVisible).WithConversion("Visibility").OneWay();
        }

        protected override void AdditionalBindings(Cirrious.MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<BaseFieldEditView, SliderFieldViewModel> set)
        {
            // The base bindings are kept and extended here rather than replaced.
            base.AdditionalBindings(set);

            set.Bind(this).For(view => view.SliderMaxPosition).To(vm => vm.SliderMaxPosition).OneWay();
            set.Bind(this).For(view => view.SliderPosition).To(vm => vm.SliderPosition).OneWay();
            set.Bind(this).For(view => view.SliderColor).To(vm => vm.SliderColor).OneWay();
            set.Bind(this).For(view => view.SlidingStartedCommand).To(vm => vm.SlidingStartedCommand).OneWay();
            set.Bind(this).For(view => view.SlidingFinishedCommand).To(vm => vm.SlidingFinishedCommand).OneWay();
            set.Bind(this).For(view => view.UpdateSliderPositionCommand).To(vm => vm.UpdateSliderPositionCommand).OneWay();
            set.Bind(this).For(view => view.LongestFormattedValue).To(vm => vm.LongestFormattedValue).OneWay();

            // The value view gets an editor and editing commands, so the value can also be typed
            // instead of dragged.
            set.Bind(ValueLabelContainerView.ValueView).For(view => view.ValueEditor).To(vm => vm.ValueEditor).OneWay();
            set.Bind(ValueLabelContainerView.ValueView).For(view => view.EditingStartedCommand).To(vm => vm.EditingStartedCommand).OneWay();
            set.Bind(ValueLabelContainerView.ValueView).For(view => view.EditingFinishedCommand).To(vm => vm.EditingFinishedCommand).OneWay();
        }

        protected override void FieldStateBinding(Cirrious.MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<BaseFieldEditView, SliderFieldViewModel> set)
        {
            set.Bind(this).For(view => view.FieldState).To(vm => vm.FieldState).OneWay();
        }

        protected override void SublabelBindings(Cirrious.MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<BaseFieldEditView, SliderFieldViewModel> set)
        {
            set.Bind(_sublabelView.IconView).For("DrawableName").To(vm => vm.SublabelIcon).OneWay();
            set.Bind(_sublabelView).For(view => view.Text).To(vm => vm.SublabelText).OneWay();
            set.Bind(_sublabelView).For(view => view.Visibility).To(vm => vm.IsSublabelVisible).WithConversion("Visibility").OneWay();
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // A new listener is created on each attach and cleared on detach, so the SeekBar holds
            // no callback into this view while it is detached.
            _seekBarView.SetOnSeekBarChangeListener(new SliderFieldSeekBarChangeListener(OnSliderProgressChanged, OnSliderTrackingStarted, OnSliderTrackingStopped));
            ValueLabelContainerView.ValueView.FocusChange += OnTextBoxFocusChange;
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            _seekBarView.SetOnSeekBarChangeListener(null);
            // This removes the same method group that was added on attach. Without it, the next
            // attach would add a second handler.
            ValueLabelContainerView.ValueView.FocusChange -= OnTextBoxFocusChange;
        }

        protected override void UpdateInputState()
        {
            base.UpdateInputState();

            // The slider tint depends on InputState, so it is refreshed whenever the base
            // recalculates the input state.
            UpdateSliderColor();
        }

        private void OnSliderProgressChanged(int position)
        {
            // Filters out the notifications caused by programmatically setting the progress value.
            // Should only follow up on user-initiated position changes.
            if (_sliderPositionChangedProgrammatically)
            {
                return;
            }

            UpdateSliderPositionCommand?.Execute(position);
        }

        private void OnSliderTrackingStarted()
        {
            // The sliding start and finish commands take no parameter, so null is passed.
            SlidingStartedCommand?.Execute(null);
        }

        private void OnSliderTrackingStopped()
        {
            SlidingFinishedCommand?.Execute(null);
        }

        private void UpdateSliderPosition()
        {
            _sliderPositionChangedProgrammatically = true;
            // The finally block resets the flag even if setting Progress throws. Otherwise every
            // later user drag would be ignored.
            try
            {
                _seekBarView.Progress = SliderPosition;
            }
            finally
            {
                _sliderPositionChangedProgrammatically = false;
            }
        }

        private void UpdateSliderColor()
        {
            // Editable input uses the bound SliderColor, and any other input state uses the fixed
            // disabled color. The same color list is then applied to the thumb, the progress and
            // the track background.
            var colorState = ColorStateList.ValueOf(InputState == FieldInputState.Editable ? SliderColor.ToAndroidColor() : Colors.SliderFieldDisabledColor.ToAndroidColor());

            _seekBarView.ThumbTintList = colorState;
            _seekBarView.ProgressTintList = colorState;
            _seekBarView.ProgressBackgroundTintList = colorState;
        }

        private void OnTextBoxFocusChange(object sender, View.FocusChangeEventArgs eventArgs)
        {
            if (sender is EditText view)
            {
                // Marks the caption as selected while the value text box has focus, so a state
                // selector on the caption can restyle it. Focus events from senders that are not
                // EditText are ignored.
                _captionView.Selected = view.HasFocus;
            }
        }

        private void UpdateValueWidth()
        {
            // Returns early while the label or its Paint is unavailable. The width then stays
            // unchanged until LongestFormattedValue is set again.
            if (ValueLabelContainerView?.ValueLabelView?.Paint == null)
            {
                return;
            }

            // Measures the text in pixels with the label's own Paint, so the label's font and size
            // are taken into account.
            var widthOfValue = ValueLabelContainerView.ValueLabelView.Paint.MeasureText(LongestFormattedValue);

            if (ValueLabelContainerView?.LayoutParameters != null)
            {
                // Clamps the measured width, truncated to int, between the minimum and maximum
                // after converting both from points to pixels. For example, with bounds of 40 and
                // 120 px, a measured 90.7 gives 90, 200 gives 120 and 10 gives 40.
                ValueLabelContainerView.LayoutParameters.Width = Math.Max(Context.ConvertPointsToPixels(Dimensions.SliderFieldValueMinWidth), Math.Min((int)widthOfValue, Context.ConvertPointsToPixels(Dimensions.SliderFieldValueMaxWidth)));
            }
        }

        private void UpdateFieldState()
        {
            var colorStateList = GetSublabelColorStateList();
            // Warning and Error map to their selector resources. For any other state no list is
            // returned, and the sublabel keeps its current text color.
            if (colorStateList != null)
            {
                _sublabelView.SetTextColor(colorStateList);
            }
        }

        private ColorStateList GetSublabelColorStateList()
        {
            if (_fieldState == FieldState.Warning)
            {
                return ContextCompat.GetColorStateList(Context, Resource.Color.FieldWidgetTextWarningStateSelector);
            }
            else if (_fieldState == FieldState.Error)
            {
                return ContextCompat.GetColorStateList(Context, Resource.Color.FieldWidgetTextErrorStateSelector);
            }

            return null;
        }
    }
}
