/*
 * Supplies the same colour for every value within an inclusive range, so it can stand as a flat
 * segment wherever an IColorInterpolator is expected, including inside a MultiColorInterpolator
 * chain.
 */
using System;

namespace DorvaLin.Core.Base.Resource
{
    public class ConstantColorInterpolator : IColorInterpolator
    {
        private readonly Color _color;

        public ConstantColorInterpolator(double startValue, double endValue, Color color)
        {
            _color = color;
            StartValue = startValue;
            EndValue = endValue;
        }

        public Color StartColor
        {
            get { return _color; }
        }

        public Color EndColor
        {
            get { return _color; }
        }

        public double StartValue { get; }

        public double EndValue { get; }

        public Color ColorAt(double value)
        {
            // The colour never varies, so this call only enforces the range: a value outside it
            // throws ArgumentException instead of returning the colour.
            CheckValueRange(value);

            return _color;
        }

        private void CheckValueRange(double value)
        {
            // Both bounds are inclusive, so StartValue and EndValue themselves are accepted.
            if (value < StartValue || value > EndValue)
            {
                throw new ArgumentException("Value should be between " + StartValue + " and " + EndValue);
            }
        }
    }
}
