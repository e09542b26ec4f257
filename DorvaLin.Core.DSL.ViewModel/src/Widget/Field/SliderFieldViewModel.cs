/*
 * Drives a slider over a field stored as int, long, decimal or double, and exposes it as a double
 * clamped to a minimum and maximum. ApplyContext must run before the range and the colors mean
 * anything: it reads the bounds from the field definition, lets the widget definition override
 * them, rounds them for integer types, and then configures the color interpolator. Reading Value
 * converts the stored number to double and writes the minimum back when nothing is stored. Writing
 * Value clamps and, for integer types, rounds. The text properties format with the device culture,
 * as a percent when the widget or field type asks for it.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public class SliderFieldViewModel : FieldViewModel<double>
    {
        private Color _backgroundColor;
        private SliderFieldColorInterpolator _colorInterpolator;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        private double _minValue;
        private double _maxValue;

        public Color BackgroundColor
        {
            get
            {
                // The value is clamped to the range before the lookup. An ArgumentException from
                // the interpolator is swallowed and the last computed color is returned again,
                // which on the first read is the default color.
                try
                {
                    if (Value < MinValue)
                    {
                        _backgroundColor = _colorInterpolator.ColorAt(MinValue);
                    }
                    else if (Value > MaxValue)
                    {
                        _backgroundColor = _colorInterpolator.ColorAt(MaxValue);
                    }
                    else
                    {
                        _backgroundColor = _colorInterpolator.ColorAt(Value);
                    }
                }
                catch (ArgumentException)
                {
                }

                return _backgroundColor;
            }
        } 

        /// <summary>
        /// Changing either bound can change which formatted end is longer, hence the notification.
        /// </summary>
        public double MinValue
        {
            get { return _minValue; }
            private set
            {
                _minValue = value;
                OnPropertyChanged("LongestFormattedValue");
            }
        }
        public double MaxValue
        { 
            get { return _maxValue; }
            private set
            {
                _maxValue = value;
                OnPropertyChanged("LongestFormattedValue");
            }
        }

        public string LongestFormattedValue
        {
            get { return GetLongestFormattedValue(); }
        }

        public bool DecimalSeparatorAllowed
        {
            get { return IsDecimalSeparatorAllowed(); }
        }

        /// <summary>
        /// Allows decimals when no field definition is set yet or the field type is neither integer
        /// nor long.
        /// </summary>
        private bool IsDecimalSeparatorAllowed()
        {
            if (FieldDefinition == null)
            {
                return true;
            }

            FieldType type = FieldDefinition.FieldType;
            return type != FieldType.IntegerFieldType && type != FieldType.LongFieldType;
        }
            
        private SliderFieldWidgetDefinition WidgetDefinition => Definition as SliderFieldWidgetDefinition;
        public Color TextColor { get; private set; }

        public SliderFieldViewModel(SliderFieldColorInterpolator colorInterpolator,
            IFeatureSet featureSet,
            IDeviceInfoProvider deviceInfoProvider) : base(featureSet)
        {
            _colorInterpolator = colorInterpolator;
            _deviceInfoProvider = deviceInfoProvider;

            // Defaults used until ApplyContext reads the definitions.
            MinValue = 0;
            MaxValue = 100;
        }

        public override double Value
        {
            get { return GetValue(); }
            set
            {   
                StoreValue(value);
                OnPropertyChanged("BackgroundColor");
                OnPropertyChanged("StringValue");
            }
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            OnPropertyChanged("BackgroundColor");
        }

        public async override Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            InitializeMinAndMaxValues();
            InitializeColorInterpolator();
        }

        private void InitializeMinAndMaxValues()
        {
            // The field definition is applied first and the widget definition second, so a widget
            // bound overrides a field bound and a missing bound keeps the previous value.
            MinValue = FieldDefinition.MinValue ?? MinValue;
            MinValue = WidgetDefinition?.MinValue ?? MinValue;

            MaxValue = FieldDefinition.MaxValue ?? MaxValue;
            MaxValue = WidgetDefinition?.MaxValue ?? MaxValue;

            // Math.Round rounds midpoints to even by default, so on an integer or long field a
            // bound of 2.5 becomes 2 and 3.5 becomes 4.
            MinValue = ConvertValueToMatchFieldValuType(MinValue);
            MaxValue = ConvertValueToMatchFieldValuType(MaxValue);
        }

        private void InitializeColorInterpolator()
        {
            // When the widget definition gives none, the gradient bounds default to the range ends
            // and the scheme defaults to red-to-green.
            var gradientStart = WidgetDefinition?.GradientStart ?? MinValue;
            var gradientEnd = WidgetDefinition?.GradientEnd ?? MaxValue;
            var scheme = WidgetDefinition?.ColorScheme ?? ColorScheme.RedToGreen;

            if (scheme == ColorScheme.NoBackground)
            {
                _colorInterpolator.Initialize(MinValue, MaxValue, ColorScheme.NoBackground);
                TextColor = Colors.PercentFieldNoBackgroundValueText;
            }
            else
            {
                _colorInterpolator.Initialize(MinValue, gradientStart, gradientEnd, MaxValue, scheme);
                TextColor = Colors.PercentFieldValueText;
            }
        }

        private double GetValue()
        {
            double? value;

            switch (FieldDefinition.FieldType)
            {   
                case FieldType.IntegerFieldType:
                    int? intValue = GetValue<int?>();
                    value = intValue == null ? null : (double?)intValue;
                    break;
                case FieldType.LongFieldType:
                    long? longValue = GetValue<long?>();
                    value = longValue == null ? null : (double?)longValue;
                    break;
                case FieldType.DecimalFieldType:
					decimal? decimalValue = GetValue<decimal?>();
					value = decimalValue == null ? null : (double?)Convert.ToDouble(decimalValue.Value);
					break;
                default:
                    value = GetValue<double?>();
                    break;
            }

            // An empty field is filled with the minimum as a side effect of reading, so the slider
            // never reports a missing value.
            if (value == null)
            {
                value = MinValue;
                StoreValue(value.Value);
            }

            return value.Value;
        }

        private void StoreValue(double value)
        {
            // Clamping comes first, so with a range of 0 to 100 an input of 120 is stored as 100
            // and -5 as 0.
            double convertedValue = ConvertValueBetweenMinAndMaxValues(value);

            switch (FieldDefinition.FieldType)
            {   
                case FieldType.IntegerFieldType:
                    // Integer and long fields store a rounded value, e.g. 42.6 is stored
                    // as 43.
                    SetValue(Convert.ToInt32(Math.Round(convertedValue)));
                    break;
                case FieldType.LongFieldType:
                    SetValue(Convert.ToInt64(Math.Round(convertedValue)));
                    break;
                case FieldType.DecimalFieldType:
					// Decimal fields store the clamped double converted to decimal, without
					// rounding.
					SetValue(Convert.ToDecimal(convertedValue));
					break;
                default:
                    // Double fields store the clamped value without rounding.
                    SetValue(convertedValue);
                    break;
            }
        }

        private double ConvertValueToMatchFieldValuType(double value)
        {
            if (FieldDefinition.FieldType == FieldType.IntegerFieldType)
            {
                return Math.Round(value);
            }
            if (FieldDefinition.FieldType == FieldType.LongFieldType)
            {
                return Math.Round(value);
            }
            return value;
        }

        private double ConvertValueBetweenMinAndMaxValues(double value)
        {
            if (value > MaxValue)
            {
                return MaxValue;
            }

            if (value < MinValue)
            {
                return MinValue;
            }

            return value;
        }

        public override string StringValue
        {
            get
            {
                return GetFormattedValue(Value);
            }
        }

        public string GetFormattedValue(double value)
        {
            // In percent mode the value is divided by 100 and shown with no decimals, so 42 reads
            // as 42 percent in the culture's percent pattern; otherwise the plain number is
            // formatted in the device culture.
            return HaveToUsePercentSign() ? (value / 100).ToString("P0", _deviceInfoProvider.FormatCulture) : value.ToString(_deviceInfoProvider.FormatCulture);
        }

        private bool HaveToUsePercentSign()
        {
            bool showPercentSign = this.FieldDefinition.CustomFieldType == CustomFieldType.Percent;
            // A percent flag on the widget definition overrides the field's custom type in either
            // direction.
            return this.WidgetDefinition?.Percent ?? showPercentSign;
        }

        private string GetLongestFormattedValue()
        {
            string min = GetFormattedValue(MinValue);
            string max = GetFormattedValue(MaxValue);

            int minLength = min.Length;
            int maxLength = max.Length;

            // When both lengths are equal, the maximum's text is returned.
            return minLength > maxLength ? min : max;
        }
    }
}
