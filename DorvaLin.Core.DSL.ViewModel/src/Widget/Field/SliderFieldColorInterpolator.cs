/*
 * Builds the chain of color interpolators that maps a slider value to a background color.
 * Initialize records the range and the gradient bounds. It then stores either one constant color
 * across the range or a red-to-green or green-to-red gradient that passes through orange at the
 * midpoint of the gradient bounds.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public class SliderFieldColorInterpolator : MultiColorInterpolator
    {
        private double _minValue;
        private double _gradientStart;
        private double _maxValue;
        private double _gradientEnd;

        /// <summary>
        /// Places the gradient bounds on the range ends, so the colored schemes get no constant
        /// segments.
        /// </summary>
        public virtual void Initialize(double minValue, double maxValue, ColorScheme scheme)
        {
            Initialize(minValue, minValue, maxValue, maxValue, scheme);
        } 

        public virtual void Initialize(double minValue, double gradientStart, double gradientEnd, double maxValue, ColorScheme scheme)
        {
            _gradientEnd = gradientEnd;
            _maxValue = maxValue;
            _gradientStart = gradientStart;
            _minValue = minValue;

            // A scheme value other than these three stores no interpolators in this call.
            switch (scheme)
            {
                case ColorScheme.NoBackground:
                    IntitNone();
                    break;
                case ColorScheme.RedToGreen:
                    InitColored(Colors.PercentFieldRedBackground, Colors.PercentFieldGreenBackground);
                    break;
                case ColorScheme.GreenToRed:
                    InitColored(Colors.PercentFieldGreenBackground, Colors.PercentFieldRedBackground);
                    break;
            }
        }

        private void IntitNone()
        {
            ConstantColorInterpolator constantColorInterpolator = new ConstantColorInterpolator(_minValue, _maxValue, Colors.PercentFieldNoBackground);

            StoreInterpolators(constantColorInterpolator);
        }

        /// <summary>
        /// For min 0, gradient 20 to 80 and max 100, the midpoint is 50 and the segments are: 0 to
        /// 20 constant start color, 20 to 50 start to orange, 50 to 80 orange to end, and 80 to 100
        /// constant end color. A constant segment is added only when its two bounds differ beyond
        /// the tolerance.
        /// </summary>
        private void InitColored(Color startColor, Color endColor)
        {
            double middlePoint = CalculateMiddlePoint();
            var interpolators = new System.Collections.Generic.List<IColorInterpolator>();

            if (_minValue.NotEqualWithTolerance(_gradientStart))
            {
                interpolators.Add(new ConstantColorInterpolator(_minValue, _gradientStart, startColor));
            }

            interpolators.Add(new LinearColorInterpolator(_gradientStart, startColor, middlePoint,
                Colors.PercentFieldOrangeBackground));
            interpolators.Add(new LinearColorInterpolator(middlePoint, Colors.PercentFieldOrangeBackground,
                _gradientEnd, endColor));

            if (_maxValue.NotEqualWithTolerance(_gradientEnd))
            {
                interpolators.Add(new ConstantColorInterpolator(_gradientEnd, _maxValue, endColor));
            }

            StoreInterpolators(interpolators.ToArray());
        }

        private double CalculateMiddlePoint()
        {
            return _gradientStart + (_gradientEnd - _gradientStart) / 2;
        }
    }
}
