/*
 * Slider field editor that pairs a SeekBar with the inherited editable numeric text, both bound to
 * the same view model Value. SetBindings stores the view model first, because the sign flag, the
 * seek bar offset and the label width all read it. It then runs the base bindings and sizes the
 * value label. The seek bar counts only from zero, so ValueNormalizerConverter shifts values by
 * the negated minimum in both directions.
 */
using System;
using System.Linq.Expressions;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Converters;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.ViewModel.Validation;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
    [WidgetViewFor(typeof(SliderFieldViewModel))]
    class SliderFieldEditView : NumericEditableFieldEditView<double, SliderFieldViewModel>
    {
        #region Fields
        readonly SeekBar _seekBarView;
        readonly TextView _captionView;
        readonly LinearLayout _sliderValueContainer;
        /// <summary>
        /// A single converter instance serves as the FieldConverter for the text bindings, and
        /// bindings keep its MinValue and MaxValue in step with the model.
        /// </summary>
        private readonly SliderFieldConverter _fieldConverter = IOC.Construct<SliderFieldConverter>();
        #endregion

        #region Overrides
        /// <summary>
        /// A minus sign is accepted only when the range reaches below zero.
        /// </summary>
        protected override bool SignAllowed => ViewModel.MinValue < 0;
        protected override bool DecimalSeparatorAllowed => ViewModel.DecimalSeparatorAllowed;
        protected override IFieldConverter<double> FieldConverter => _fieldConverter;
        protected override int LayoutResourceId { get; } = Resource.Layout.Widget_Field_SliderField_Edit;
        #endregion

        #region Constructor
        public SliderFieldEditView(Context context) : base(context)
        {
            _captionView = FindViewById<TextView>(Resource.Id.Caption);
            _seekBarView = FindViewById<SeekBar>(Resource.Id.seekBar);
            _sliderValueContainer = FindViewById<LinearLayout>(Resource.Id.SliderFieldWidgetValueSliderContainer);
            CustomizeValueLabelContainer();
        }
        #endregion

        void CustomizeValueLabelContainer()
        {
            ValueLabelContainerView.ValueLabelView.Gravity = GravityFlags.Right;
            ValueLabelContainerView.ValueView.Gravity = GravityFlags.Right;
            // The container's own caption is dropped because the title appears in the separate
            // caption view.
            ValueLabelContainerView.RemoveCaption();
            ValueLabelContainerView.ValueView.FocusChange += HandleValueFocusChange;
        }

        void HandleValueFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            // The caption's Selected state tracks whether the value text has focus.
            if (((EditText)sender).HasFocus)
                _captionView.Selected = true;
            else
                _captionView.Selected = false;
        }

        public override void SetBindings(WidgetViewModel viewModel)
        {
            ViewModel = (SliderFieldViewModel)viewModel;
            base.SetBindings(viewModel);
            SetValueWidth();
        }

        void SetValueWidth()
        {
            var valueWidth = ValueLabelWidth();
            // Fixing the width to the widest formatted value, measured with the label's own paint,
            // keeps the label from resizing as the value changes.
            ValueLabelContainerView.LayoutParameters.Width = (int)valueWidth;
        }

        float ValueLabelWidth() => ValueLabelContainerView.ValueLabelView.Paint.MeasureText(ViewModel.LongestFormattedValue);

        protected override void CaptionBinding(MvxFluentBindingDescriptionSet<BaseFieldView, SliderFieldViewModel> set)
        {
            set.Bind(_captionView)
               .For(v => v.Text)
               .To(vm => vm.Title)
               .OneWay();
        }

        protected override void CaptionIsVisibleBinding(MvxFluentBindingDescriptionSet<BaseFieldView, SliderFieldViewModel> set)
        {
            set.Bind(_captionView)
               .For(t => t.Visibility)
               .To(vm => vm.IsCaptionVisible)
               .WithConversion<VisibilityConverter>()
               .OneWay();
        }

        protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldView, SliderFieldViewModel> set)
        {
            base.AdditionalBindings(set);

            // Delta is taken once, when the bindings are made. For example, MinValue -10 gives a
            // delta of 10, so MaxValue 20 becomes Max 30 and a Value of 5 becomes Progress 15;
            // Progress 15 converts back to 5.
            var delta = 0 - ViewModel.MinValue;

            var valueNormalizerConverter = new ValueNormalizerConverter(delta);

            set.Bind(_seekBarView)
               .For(t => t.Max)
               .To(vm => vm.MaxValue)
               .WithConversion(valueNormalizerConverter)
               .OneWay();

            set.Bind(_seekBarView)
               .For(t => t)
               .To(vm => vm.MinValue)
               .WithConversion(valueNormalizerConverter)
               .OneWay();

            // Two-way binding, so dragging the seek bar writes Value, which the text field then
            // receives through ValidatedValue.
            set.Bind(_seekBarView)
               .For(t => t.Progress)
               .To(vm => vm.Value)
               .WithConversion(valueNormalizerConverter)
               .TwoWay();

            set.Bind(_seekBarView)
               .For("SeekBarStartTracking")
               .To(vm => vm.EditingStartedCommand)
               .OneWay();

            set.Bind(_seekBarView)
               .For("SeekBarStopTracking")
               .To(vm => vm.EditingFinishedCommand)
               .OneWay();
            
            set.Bind(_fieldConverter)
               .For(c=>c.MinValue)
               .To(vm => vm.MinValue)
               .OneWay();

            set.Bind(_fieldConverter)
               .For(c => c.MaxValue)
               .To(vm => vm.MaxValue)
               .OneWay();
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            SetProperOrientation();
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            // Removes the handler added in CustomizeValueLabelContainer so the detached view stops
            // receiving focus events.
            ValueLabelContainerView.ValueView.FocusChange -= HandleValueFocusChange;
        }

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                // The seek bar, the text and the caption are set before the base flag, so all of
                // them follow the field's enabled state.
                _seekBarView.Enabled = value;
                ValueLabelContainerView.Enabled = value;
                _captionView.Enabled = value;
                base.Enabled = value;
            }
        }
    }
    
    /// <summary>
    /// Maps between model values and seek bar positions by a fixed delta: Convert adds it and
    /// ConvertBack subtracts it.
    /// </summary>
    class ValueNormalizerConverter : IMvxValueConverter
    {
        private readonly double _delta;
        
        public ValueNormalizerConverter(double delta) { _delta = delta; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The incoming value must be a boxed double; a boxed int or a null throws on this
            // unboxing cast.
            double? val = (double) value;
            return val + _delta;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double? val = System.Convert.ToDouble(value);
            return val - _delta;
        }
    }
}
