/*
 * Presents a numeric field as a slider with a typed text editor beside it. It maps the field's
 * Int, Long or decimal-based value onto whole slider positions, holds a separate value while the
 * user drags, formats values (with a percent mode) and reports range warnings. Initialize reads
 * the percent and custom-value flags; ApplyContext then builds, in order, the range, the slider
 * step, the color interpolator and the editor. That order matters because each step reads
 * MinValue, MaxValue, _rangeValid or _sliderValueMultiplier as left by the step before it.
 * SliderPosition, CurrentValue and the editing commands all read and write that shared state.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Drawing.Colors;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.Validation.RangeValidators;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ValueEditors;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Slider
{
    using IColorInterpolator = DorvaLin.Core.Framework.Common.Drawing.Colors.IColorInterpolator;

    public class SliderFieldViewModel : FieldViewModel
    {
        /// <summary>
        /// Percent fields start from 0..100; slider widget bounds replace these, and field
        /// definition bounds can only narrow the result.
        /// </summary>
        private static readonly decimal MINVALUE_PERCENT = 0.0M;

        private static readonly decimal MAXVALUE_PERCENT = 100.0M;

        private static readonly decimal MINVALUE_FALLBACK = 0.0M;

        private static readonly decimal MAXVALUE_FALLBACK = 0.0M;

        /// <summary>
        /// Upper bound on slider positions. Wider ranges are mapped onto at most this many steps through
        /// _sliderValueMultiplier.
        /// </summary>
        private const int MAX_SLIDER_POSITION = 1000;

        private readonly IDeviceInfoProvider _deviceInfoProvider;

        /// <summary>
        /// True only when InitializeRange found both a lower and an upper bound. While false,
        /// slider position reads return 0, position writes and drag commits do nothing, and editor
        /// input is not clamped.
        /// </summary>
        private bool _rangeValid;

        /// <summary>
        /// Value units per slider position. It is 1 when the range fits in MAX_SLIDER_POSITION
        /// steps, otherwise range / MAX_SLIDER_POSITION (rounded up for Int and Long). Example: a
        /// decimal range 0..5000 gives 5, so position 200 means 1000.
        /// </summary>
        private decimal _sliderValueMultiplier = 1;

        /// <summary>
        /// Set in Initialize from the widget definition; it seeds the 0..100 bounds and switches
        /// FormatValue to percent notation.
        /// </summary>
        private bool _isPercentField;

        /// <summary>
        /// When true, values typed into the editor are kept even if they fall outside
        /// MinValue..MaxValue.
        /// </summary>
        private bool _allowEditorValuesOutsideRange;

        private IColorInterpolator _colorInterpolator;

        /// <summary>
        /// While true, slider moves go to _currentSliderValue instead of the field, so the field is
        /// written once when the drag ends.
        /// </summary>
        private bool _sliding;

        /// <summary>
        /// The value under the thumb during a drag. OnSlidingStarted seeds it from Value;
        /// OnSlidingFinished commits it and clears it to null.
        /// </summary>
        private decimal? _currentSliderValue;

        private decimal _minValue;

        private decimal _maxValue;

        /// <summary>
        /// Number of slider positions above 0; 0 disables position reads and writes.
        /// </summary>
        private int _sliderMaxPosition;


        /// <summary>
        /// Chosen per field type in InitializeEditor and null when there is no field, so the
        /// editing commands do nothing then.
        /// </summary>
        private Action _valueEditorStartAction;

        private Func<FieldValueEditingResult<decimal?>> _valueEditorFinishAction;

        /// <summary>
        /// Holds the range validator whose class matches the field type. The 'as' casts in
        /// ValidateRange build a new one whenever the cached object is of another class.
        /// </summary>
        private object _rangeValidator;



        /// <summary>
        /// Converts between decimal and the field's storage type. Reads return MinValue for an
        /// empty field and null when there is no field or the type is unsupported.
        /// </summary>
        public decimal? Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                SetValue(value);
            }
        }

        protected override string ValueFieldName => nameof(Value);

        public decimal MinValue
        {
            get
            {
                return _minValue;
            }

            private set
            {
                _minValue = value;
                // LongestFormattedValue is built from both bounds, so each bound change must
                // announce it.
                OnPropertyChanged(nameof(LongestFormattedValue));
            }
        }

        public decimal MaxValue
        {
            get
            {
                return _maxValue;
            }

            private set
            {
                _maxValue = value;
                OnPropertyChanged(nameof(LongestFormattedValue));
            }
        }



        /// <summary>
        /// Follows CurrentValue, so the text tracks the thumb during a drag before anything is
        /// written to the field.
        /// </summary>
        public override string StringValue
        {
            get
            {
                return FormatValue(CurrentValue);
            }
        }



        public SliderFieldViewModel(IDeviceInfoProvider deviceInfoProvider,
                                    IMainThreadDispatcher mainThreadDispatcher,
                                    IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                    IImageProviders imageProviders,
                                    IScriptEvaluatorFactory scriptEvaluatorFactory) :
            base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
            _deviceInfoProvider = deviceInfoProvider;
        }



        /// <summary>
        /// The bounds are zeroed and a neutral interpolator is built so that SliderColor and
        /// LongestFormattedValue work before ApplyContext sets the real range.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            MinValue = 0;
            MaxValue = 0;
            _colorInterpolator = new SliderFieldColorInterpolator(MinValue, MaxValue, SliderFieldColorScheme.None);
            if (Definition is ISliderFieldWidgetDefinition definition)
            {
                _isPercentField = definition.Percent;
                _allowEditorValuesOutsideRange = definition.CustomValueAllowed;
            }
        }

        /// <summary>
        /// The base runs first so Definition, FieldDefinition and Field reflect the new context
        /// before the range and editor are rebuilt from them.
        /// </summary>
        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            InitializeRange();
            InitializeSliderRange();
            InitializeColors();
            InitializeEditor();
        }



        /// <summary>
        /// Combines three sources of bounds: percent defaults, slider widget bounds (which replace
        /// them), and field definition bounds (which intersect with them). A missing bound becomes
        /// 0 and marks the range invalid.
        /// </summary>
        private void InitializeRange()
        {
            // Type limits stand in for an absent field definition bound. Decimal and unknown types
            // get null, so that side stays open unless the widget or percent mode supplies it.
            decimal? GetDefaultRangeValue(bool isMin)
            {
                switch (FieldDefinition?.FieldType)
                {
                    case DorvaLin.Core.DSL.Model.Data.FieldType.Int:
                        return isMin ? int.MinValue : int.MaxValue;
                    case DorvaLin.Core.DSL.Model.Data.FieldType.Long:
                        return isMin ? long.MinValue : long.MaxValue;
                    case DorvaLin.Core.DSL.Model.Data.FieldType.Double:
                    case DorvaLin.Core.DSL.Model.Data.FieldType.Currency:
                        return isMin ? Decimal.MinValue : Decimal.MaxValue;
                    case DorvaLin.Core.DSL.Model.Data.FieldType.Decimal:
                        return null;
                }
                return null;
            }

            // The definition stores bounds as double. Int and Long bounds pass through Convert,
            // which rounds to the nearest whole number (2.5 becomes 2). A bound too large for the
            // type, such as 1e30 for Decimal, falls back to the type default, which for Decimal is
            // null.
            decimal? GetFieldDefinitionRangeValue(double? definitionValue, bool isMin)
            {
                if (!definitionValue.HasValue)
                {
                    return GetDefaultRangeValue(isMin);
                }
                try
                {
                    switch (FieldDefinition?.FieldType)
                    {
                        case DorvaLin.Core.DSL.Model.Data.FieldType.Int:
                            return Convert.ToInt32(definitionValue.Value);
                        case DorvaLin.Core.DSL.Model.Data.FieldType.Long:
                            return Convert.ToInt64(definitionValue.Value);
                        case DorvaLin.Core.DSL.Model.Data.FieldType.Double:
                        case DorvaLin.Core.DSL.Model.Data.FieldType.Currency:
                        case DorvaLin.Core.DSL.Model.Data.FieldType.Decimal:
                            return Convert.ToDecimal(definitionValue.Value);
                    }
                    return null;
                }
                catch (OverflowException)
                {
                    return GetDefaultRangeValue(isMin);
                }
            }

            // Int and Long ranges must be whole numbers. The caller passes Ceiling for the minimum
            // and Floor for the maximum, so both stay inside the declared range; for example,
            // 2.3..9.8 becomes 3..9.
            decimal TruncateRangeValue(decimal value, Func<decimal, decimal> roundMethod)
            {
                if (FieldDefinition?.FieldType == DorvaLin.Core.DSL.Model.Data.FieldType.Int
                    || FieldDefinition?.FieldType == DorvaLin.Core.DSL.Model.Data.FieldType.Long)
                {
                    return roundMethod(value);
                }
                return value;
            }

            decimal? minValueNullable = null;
            decimal? maxValueNullable = null;

            if (_isPercentField)
            {
                minValueNullable = MINVALUE_PERCENT;
                maxValueNullable = MAXVALUE_PERCENT;
            }

            // Only the concrete SliderFieldWidgetDefinition class is checked here, while
            // Initialize and InitializeColors use the interface.
            if (Definition is SliderFieldWidgetDefinition widgetDefinition)
            {
                if (widgetDefinition.MinValue != null)
                {
                    minValueNullable = widgetDefinition.MinValue;
                }
                if (widgetDefinition.MaxValue != null)
                {
                    maxValueNullable = widgetDefinition.MaxValue;
                }
            }

            if (FieldDefinition != null)
            {
                var fieldDefinitionMinValueNullable = GetFieldDefinitionRangeValue(FieldDefinition?.MinValue, true);
                if (fieldDefinitionMinValueNullable != null)
                {
                    // Takes the tighter bound. Example: widget 0..100 and field -50..80 give a
                    // minimum of 0 here and a maximum of 80 below.
                    minValueNullable = minValueNullable != null ? Math.Max(minValueNullable.Value, fieldDefinitionMinValueNullable.Value) : fieldDefinitionMinValueNullable.Value;
                }

                var fieldDefinitionMaxValueNullable = GetFieldDefinitionRangeValue(FieldDefinition?.MaxValue, false);
                if (fieldDefinitionMaxValueNullable != null)
                {
                    maxValueNullable = maxValueNullable != null ? Math.Min(maxValueNullable.Value, fieldDefinitionMaxValueNullable.Value) : fieldDefinitionMaxValueNullable.Value;
                }
            }

            // Rounding happens only after all sources are merged, so the intersection is computed
            // on the raw values.
            MinValue = minValueNullable != null ? TruncateRangeValue(minValueNullable.Value, Math.Ceiling) : 0;
            MaxValue = maxValueNullable != null ? TruncateRangeValue(maxValueNullable.Value, Math.Floor) : 0;

            _rangeValid = minValueNullable != null && maxValueNullable != null;
        }

        /// <summary>
        /// Each known numeric type reads with its own storage type, and an empty field reads as
        /// MinValue; so the slider and text show the lower bound rather than nothing.
        /// </summary>
        private decimal? GetValue()
        {
            if (Field == null || FieldDefinition == null)
            {
                return null;
            }
            switch (FieldDefinition.FieldType)
            {
                case DorvaLin.Core.DSL.Model.Data.FieldType.Double:
                case DorvaLin.Core.DSL.Model.Data.FieldType.Currency:
                case DorvaLin.Core.DSL.Model.Data.FieldType.Decimal:
                    return Field.GetValue<decimal?>() ?? MinValue;
                case DorvaLin.Core.DSL.Model.Data.FieldType.Int:
                    {
                        var valueNullable = Field.GetValue<int?>();
                        return valueNullable != null ? Convert.ToDecimal(valueNullable.Value) : MinValue;
                    }
                case DorvaLin.Core.DSL.Model.Data.FieldType.Long:
                    {
                        var valueNullable = Field.GetValue<long?>();
                        return valueNullable != null ? Convert.ToDecimal(valueNullable.Value) : MinValue;
                    }
            }
            return null;
        }

        /// <summary>
        /// Int and Long values truncate toward zero before conversion (3.9 becomes 3, -3.9 becomes
        /// -3). A null value clears the field, and unsupported types are ignored.
        /// </summary>
        private void SetValue(decimal? value)
        {
            if (Field == null || FieldDefinition == null)
            {
                return;
            }
            switch (FieldDefinition.FieldType)
            {
                case DorvaLin.Core.DSL.Model.Data.FieldType.Double:
                case DorvaLin.Core.DSL.Model.Data.FieldType.Currency:
                case DorvaLin.Core.DSL.Model.Data.FieldType.Decimal:
                    Field.SetValue(value);
                    break;
                case DorvaLin.Core.DSL.Model.Data.FieldType.Int:
                    {
                        // Convert.ToInt32 throws OverflowException if the truncated value lies
                        // outside the int range.
                        var valueInt = value != null ? Convert.ToInt32(Math.Truncate(value.Value)) : (int?)null;
                        Field.SetValue(valueInt);
                        break;
                    }
                case DorvaLin.Core.DSL.Model.Data.FieldType.Long:
                    {
                        var valueLong = value != null ? Convert.ToInt64(Math.Truncate(value.Value)) : (long?)null;
                        Field.SetValue(valueLong);
                        break;
                    }
            }
        }



        public int SliderPosition
        {
            get
            {
                return GetSliderPosition();
            }
            set
            {
                SetSliderPosition(value);
            }
        }

        /// <summary>
        /// Raises its own change notification so views can rescale when InitializeSliderRange
        /// changes the step count.
        /// </summary>
        public int SliderMaxPosition
        {
            get
            {
                return _sliderMaxPosition;
            }
            set
            {
                _sliderMaxPosition = value;
                OnPropertyChanged(nameof(SliderMaxPosition));
            }
        }

        /// <summary>
        /// Each read builds a new command bound to SetSliderPosition; the commands hold no state of
        /// their own.
        /// </summary>
        public ICommand<int> UpdateSliderPositionCommand
        {
            get
            {
                return new SimpleCommand<int>(SetSliderPosition);
            }
        }

        public ICommand SlidingStartedCommand
        {
            get
            {
                return new SimpleCommand(OnSlidingStarted);
            }
        }

        public ICommand SlidingFinishedCommand
        {
            get
            {
                return new SimpleCommand(OnSlidingFinished);
            }
        }

        /// <summary>
        /// The drag value is used only while sliding and once it is set; otherwise the stored field
        /// value is used.
        /// </summary>
        private decimal? CurrentValue
        {
            get
            {
                return (_sliding && _currentSliderValue != null) ? _currentSliderValue : Value;
            }
        }

        /// <summary>
        /// With no value, a fixed default color is shown; otherwise the interpolator built in
        /// InitializeColors picks the color for the value.
        /// </summary>
        public Color SliderColor
        {
            get
            {
                return CurrentValue == null ? Colors.SliderFieldRangeDefault : _colorInterpolator.ColorAt(CurrentValue.Value);
            }
        }

        public string LongestFormattedValue
        {
            get
            {
                return GetLongestFormattedValue();
            }
        }

        /// <summary>
        /// Turns the range into a count of whole positions. When the range fits in
        /// MAX_SLIDER_POSITION, each unit is one position, so 10..60 gives 50. A non-integer span
        /// truncates: 0..2.5 gives 2, and a span under 1 gives 0.
        /// </summary>
        private void InitializeSliderRange()
        {
            _sliderValueMultiplier = 1;

            try
            {
                decimal sliderMaxValue = MaxValue - MinValue;
                // An invalid or empty range (max not above min) leaves the slider at 0 positions.
                if (_rangeValid && sliderMaxValue > 0)
                {
                    if (sliderMaxValue > MAX_SLIDER_POSITION)
                    {
                        SliderMaxPosition = MAX_SLIDER_POSITION;
                        _sliderValueMultiplier = sliderMaxValue / MAX_SLIDER_POSITION;
                        if (FieldDefinition?.FieldType == DorvaLin.Core.DSL.Model.Data.FieldType.Int
                            || FieldDefinition?.FieldType == DorvaLin.Core.DSL.Model.Data.FieldType.Long)
                        {
                            // Integer types keep a whole-number step so positions map to whole
                            // values. Example: 0..2500 gives 2.5, rounded up to 3, so there are 834
                            // positions; position 833 is 2499 and the top position gives 2500
                            // through the clamp in ConvertSliderPositionToValue.
                            _sliderValueMultiplier = Math.Ceiling(_sliderValueMultiplier);
                            SliderMaxPosition = (int)Math.Ceiling(sliderMaxValue / _sliderValueMultiplier);
                        }
                    }
                    else
                    {
                        SliderMaxPosition = (int)sliderMaxValue;
                    }
                }
                else
                {
                    SliderMaxPosition = 0;
                }
            }
            catch (OverflowException)
            {
                // MaxValue - MinValue overflows decimal when the bounds are near Decimal.MinValue
                // and Decimal.MaxValue (the Double and Currency defaults). Dividing each bound
                // first keeps the step representable; the step is not rounded up here.
                SliderMaxPosition = MAX_SLIDER_POSITION;
                _sliderValueMultiplier = MaxValue / MAX_SLIDER_POSITION - MinValue / MAX_SLIDER_POSITION;
            }
        }

        /// <summary>
        /// Gradient ends default to the slider bounds. With no color scheme, the gradient ends are
        /// not passed to the interpolator at all.
        /// </summary>
        private void InitializeColors()
        {
            var widgetDefinition = Definition as ISliderFieldWidgetDefinition;

            decimal gradientStart = widgetDefinition?.GradientStart ?? MinValue;
            decimal gradientEnd = widgetDefinition?.GradientEnd ?? MaxValue;
            SliderFieldColorScheme colorScheme = widgetDefinition?.ColorScheme ?? SliderFieldColorScheme.None;
            if (colorScheme == SliderFieldColorScheme.None)
            {
                _colorInterpolator = new SliderFieldColorInterpolator(MinValue, MaxValue, colorScheme);
            }
            else
            {
                _colorInterpolator = new SliderFieldColorInterpolator(MinValue, MaxValue, gradientStart, gradientEnd, colorScheme);
            }
        }

        /// <summary>
        /// Reads the stored field value rather than CurrentValue, so during a drag this reports the
        /// committed position.
        /// </summary>
        private int GetSliderPosition()
        {
            if (!_rangeValid || SliderMaxPosition == 0)
            {
                return 0;
            }
            return ConvertValueToSliderPosition(GetValue() ?? MinValue);
        }

        /// <summary>
        /// Writes the field directly when not dragging. During a drag, only the cached value
        /// changes, so the text and color are announced here because nothing else raises them.
        /// </summary>
        private void SetSliderPosition(int sliderPosition)
        {
            if (!_rangeValid || SliderMaxPosition == 0)
            {
                return;
            }
            decimal value = ConvertSliderPositionToValue(sliderPosition);
            if (!_sliding)
            {
                SetValue(value);
            }
            else
            {
                _currentSliderValue = value;
            }
            OnPropertyChanged(nameof(StringValue));
            OnPropertyChanged(nameof(SliderColor));
        }

        /// <summary>
        /// Values at or below the minimum map to 0 and values above the maximum map to the last
        /// position. Each bound is divided separately to avoid the overflow that MaxValue -
        /// MinValue can cause. Example: 0..2500 with step 3 maps 1000 to (int)333.33 = 333.
        /// </summary>
        private int ConvertValueToSliderPosition(decimal value)
        {
            if (value <= MinValue)
            {
                return 0;
            }
            if (value > MaxValue)
            {
                return SliderMaxPosition;
            }
            return (int)(value / _sliderValueMultiplier - MinValue / _sliderValueMultiplier);
        }

        /// <summary>
        /// Both ends are clamped to the exact bounds, so the top position always yields MaxValue
        /// even when the step does not divide the range. Otherwise the result is MinValue +
        /// position * step; for example, min 10, step 5, position 3 gives (2 + 3) * 5 = 25.
        /// </summary>
        private decimal ConvertSliderPositionToValue(int sliderPosition)
        {
            if (sliderPosition <= 0)
            {
                return MinValue;
            }
            if (sliderPosition >= SliderMaxPosition)
            {
                return MaxValue;
            }
            var value = (MinValue / _sliderValueMultiplier + sliderPosition) * _sliderValueMultiplier;
            if (FieldDefinition?.FieldType == DorvaLin.Core.DSL.Model.Data.FieldType.Int
                || FieldDefinition?.FieldType == DorvaLin.Core.DSL.Model.Data.FieldType.Long)
            {
                // Int and Long fields receive whole numbers, which keeps the later SetValue
                // conversion exact.
                value = Math.Truncate(value);
            }
            return value;
        }

        /// <summary>
        /// Seeding from Value means a drag that ends without any move commits the same value back.
        /// </summary>
        private void OnSlidingStarted()
        {
            if (_rangeValid)
            {
                _currentSliderValue = Value;
            }
            _sliding = true;
        }

        /// <summary>
        /// The flag is cleared first so CurrentValue switches back to Value before StringValue is
        /// announced.
        /// </summary>
        private void OnSlidingFinished()
        {
            _sliding = false;
            if (_rangeValid && _currentSliderValue != null)
            {
                SetValue(_currentSliderValue);
                _currentSliderValue = null;
                OnPropertyChanged(nameof(StringValue));
            }
        }

        public IFieldValueEditor ValueEditor { get; private set; }

        public ICommand EditingStartedCommand
        {
            get
            {
                return new SimpleCommand(OnEditingStarted);
            }
        }

        public ICommand EditingFinishedCommand
        {
            get
            {
                return new SimpleCommand(OnEditingFinished);
            }
        }

        /// <summary>
        /// Clears the previous editor first so a context whose field type changed, or that has no
        /// field, leaves no stale delegates behind.
        /// </summary>
        private void InitializeEditor()
        {
            _valueEditorStartAction = null;
            _valueEditorFinishAction = null;

            ValueEditor = null;
            if (Field == null || FieldDefinition == null)
            {
                return;
            }

            switch (FieldDefinition.FieldType)
            {
                case DorvaLin.Core.DSL.Model.Data.FieldType.Double:
                case DorvaLin.Core.DSL.Model.Data.FieldType.Decimal:
                case DorvaLin.Core.DSL.Model.Data.FieldType.Currency:
                {
                    // Decimal-based types edit the decimal Value directly with default formatting
                    // options.
                    var decimalValueEditor = new DecimalFieldValueEditor(_deviceInfoProvider,
                        () => Value,
                        () => FieldDefinition,
                        () => ValueFormatOptions.Default);
                    ValueEditor = decimalValueEditor;
                    _valueEditorStartAction = decimalValueEditor.StartEditing;
                    _valueEditorFinishAction = () => FinishAndConvertEditingResult<decimal>(decimalValueEditor, value => value);
                    break;
                }
                case DorvaLin.Core.DSL.Model.Data.FieldType.Int:
                {
                    // Int and Long editors receive the decimal Value converted to their own type;
                    // the finish delegate converts the result back to decimal.
                    var integerValueEditor = new IntegerFieldValueEditor(_deviceInfoProvider,
                        () => ConvertToEditingValue<int>(Convert.ToInt32),
                        () => FieldDefinition);
                    ValueEditor = integerValueEditor;
                    _valueEditorStartAction = integerValueEditor.StartEditing;
                    _valueEditorFinishAction = () => FinishAndConvertEditingResult<int>(integerValueEditor, Convert.ToDecimal);
                    break;
                }
                case DorvaLin.Core.DSL.Model.Data.FieldType.Long:
                {
                    var longValueEditor = new LongFieldValueEditor(_deviceInfoProvider,
                        () => ConvertToEditingValue<long>(Convert.ToInt64),
                        () => FieldDefinition);
                    ValueEditor = longValueEditor;
                    _valueEditorStartAction = longValueEditor.StartEditing;
                    _valueEditorFinishAction = () => FinishAndConvertEditingResult<long>(longValueEditor, Convert.ToDecimal);
                    break;
                }
            }
        }

        private void OnEditingStarted()
        {
            _valueEditorStartAction?.Invoke();
        }

        /// <summary>
        /// A new value, including a null from a cleared editor, is written to the field. If editing
        /// changed but produced no new value, the editor is told to raise its value change again.
        /// </summary>
        private void OnEditingFinished()
        {
            if (ValueEditor == null || _valueEditorFinishAction == null)
            {
                return;
            }

            var result = _valueEditorFinishAction.Invoke();
            if (result.HasNewValue)
            {
                SetValue(result.NewValue);
                return;
            }
            if (result.EditingChanged)
            {
                ValueEditor?.TriggerValueChanged();
            }
        }

        /// <summary>
        /// An empty Value stays null instead of reaching the converter.
        /// </summary>
        private TValue? ConvertToEditingValue<TValue>(Func<decimal, TValue> valueConverter)
            where TValue : struct
        {
            var currentValue = Value;
            if (currentValue == null)
            {
                return null;
            }
            return valueConverter(currentValue.Value);
        }

        /// <summary>
        /// Clamps an entered value into MinValue..MaxValue unless custom values are allowed or the
        /// range is invalid; for example, 150 in 0..100 becomes 100. A changed result with a null
        /// value passes through as (true, true, null), which clears the field.
        /// </summary>
        private FieldValueEditingResult<decimal?> FinishAndConvertEditingResult<TValue>(IFieldValueEditor<TValue?> valueEditor,
                                                                                        Func<TValue, decimal> valueConverter)
            where TValue : struct
        {
            var editingResult = valueEditor.FinishEditing();
            if (editingResult.EditingChanged && editingResult.HasNewValue)
            {
                if (editingResult.NewValue != null)
                {
                    decimal newValue = valueConverter(editingResult.NewValue.Value);
                    if (!_allowEditorValuesOutsideRange && _rangeValid)
                    {
                        if (newValue < MinValue)
                        {
                            newValue = MinValue;
                        }
                        else if (newValue > MaxValue)
                        {
                            newValue = MaxValue;
                        }
                    }
                    return new FieldValueEditingResult<decimal?>(true, true, newValue);
                }
            }
            return new FieldValueEditingResult<decimal?>(editingResult.EditingChanged, editingResult.HasNewValue, null);
        }

        /// <summary>
        /// Decimals appear only when the value has a fractional part or padDecimals is set. Whole
        /// Int and Long values use "G"; other whole values use "N0", or the field's scale when
        /// padding. Fractional values use the scale or up to 13 optional digits. In a
        /// comma-grouping culture, for example, 1234 with padding and scale 2 gives "1,234.00".
        /// </summary>
        public string FormatValue(decimal? value, bool padDecimals = false)
        {
            if (value == null)
            {
                return string.Empty;
            }
            bool hasDecimals = value.Value % 1.0M != 0.0M;
            if (_isPercentField)
            {
                int decimals = (hasDecimals || padDecimals) ? (FieldDefinition?.Scale ?? 0) : 0;
                // The "P" format multiplies by 100, so the value is divided first; 42.5 with scale
                // 1 renders as 42.5 percent in the device culture.
                return ((value.Value / 100.0M).ToString($"P{decimals}", _deviceInfoProvider.FormatCulture));
            }
            string stringFormat;
            if (!hasDecimals)
            {
                if (FieldDefinition?.FieldType == DorvaLin.Core.DSL.Model.Data.FieldType.Int
                    || FieldDefinition?.FieldType == DorvaLin.Core.DSL.Model.Data.FieldType.Long)
                {
                    stringFormat = "G";
                }
                else if (padDecimals && FieldDefinition?.Scale != null)
                {
                    stringFormat = $"#,0.{new string('0', FieldDefinition.Scale.Value)}";
                }
                else
                {
                    stringFormat = "N0";
                }
            }
            else
            {
                stringFormat = ((FieldDefinition?.Scale != null) ? $"#,0.{new string('0', FieldDefinition.Scale.Value)}" : "#,0.#############");
            }
            return value.Value.ToString(stringFormat, _deviceInfoProvider.FormatCulture);
        }

        /// <summary>
        /// Pads both bounds to the field's scale and returns the longer string, with ties going to
        /// the maximum. For example, -1000..50 returns "-1,000".
        /// </summary>
        private string GetLongestFormattedValue()
        {
            string minValueNotation = FormatValue(MinValue, true);
            string maxValueNotation = FormatValue(MaxValue, true);
            var minValueStringLength = minValueNotation.Length;
            var maxValueStringLength = maxValueNotation.Length;
            if (minValueStringLength > maxValueStringLength)
            {
                return minValueNotation;
            }
            return maxValueNotation;
        }

        /// <summary>
        /// A base-class issue takes precedence; the range check runs only when the base reports
        /// none.
        /// </summary>
        protected override ValidationIssue CalculateWidgetValidationIssue()
        {
            var widgetValidationIssue = base.CalculateWidgetValidationIssue();
            if (widgetValidationIssue != null)
            {
                return widgetValidationIssue;
            }
            if (FieldDefinition == null)
            {
                return null;
            }
            return ValidateRange();
        }

        /// <summary>
        /// The stored value is checked with the validator matching the field type. The edge value
        /// goes through FormatValue, so percent and scale formatting carry into the message.
        /// </summary>
        private ValidationIssue ValidateRange()
        {
            switch (FieldDefinition.FieldType)
            {
                case DorvaLin.Core.DSL.Model.Data.FieldType.Int:
                {
                    var rangeValidator = _rangeValidator as IntegerRangeValidator;
                    if (rangeValidator == null)
                    {
                        rangeValidator = new IntegerRangeValidator(FieldDefinition);
                        _rangeValidator = rangeValidator;
                    }
                    (var validationResult, var edgeValue) = rangeValidator.Validate(Field.GetValue<int?>());
                    return CreateValidationIssue(validationResult, FormatValue(Convert.ToDecimal(edgeValue)));
                }
                case DorvaLin.Core.DSL.Model.Data.FieldType.Long:
                {
                    var rangeValidator = _rangeValidator as LongRangeValidator;
                    if (rangeValidator == null)
                    {
                        rangeValidator = new LongRangeValidator(FieldDefinition);
                        _rangeValidator = rangeValidator;
                    }
                    (var validationResult, var edgeValue) = rangeValidator.Validate(Field.GetValue<long?>());
                    return CreateValidationIssue(validationResult, FormatValue(Convert.ToDecimal(edgeValue)));
                }
                case DorvaLin.Core.DSL.Model.Data.FieldType.Decimal:
                case DorvaLin.Core.DSL.Model.Data.FieldType.Currency:
                case DorvaLin.Core.DSL.Model.Data.FieldType.Double:
                {
                    var rangeValidator = _rangeValidator as DecimalRangeValidator;
                    if (rangeValidator == null)
                    {
                        rangeValidator = new DecimalRangeValidator(FieldDefinition);
                        _rangeValidator = rangeValidator;
                    }
                    (var validationResult, var edgeValue) = rangeValidator.Validate(Field.GetValue<decimal?>());
                    return CreateValidationIssue(validationResult, FormatValue(edgeValue));
                }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Out-of-range results become warnings that carry the field caption and the formatted
        /// bound. Any other result yields no issue.
        /// </summary>
        private ValidationIssue CreateValidationIssue(NumericRangeValidationResult validationresult, string edgeValue)
        {
            switch (validationresult)
            {
                case NumericRangeValidationResult.LessThanMinimum:
                    return new ValidationIssue(GetFieldCaption(),
                                               ValidationIssueLevel.Warning,
                                               string.Format(Strings.ValidationIssueFieldValueSmallerThanMinimum, edgeValue));
                case NumericRangeValidationResult.GreaterThanMaximum:
                    return new ValidationIssue(GetFieldCaption(),
                                               ValidationIssueLevel.Warning,
                                               string.Format(Strings.ValidationIssueFieldValueLargerThanMaximum, edgeValue));
                default:
                    return null;
            }
        }

        /// <summary>
        /// A field change moves the thumb, recolors the slider and updates the editor, keeping all
        /// three views in step with the stored value.
        /// </summary>
        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            OnPropertyChanged(nameof(SliderPosition));
            OnPropertyChanged(nameof(SliderColor));
            ValueEditor?.TriggerValueChanged();
        }
    }
}
