/*
 * Maps a number in an inclusive range to a colour by blending each of the alpha, red, green and
 * blue channels in a straight line from the start colour to the end colour. The constructor works
 * out a per-unit step for each channel from the two endpoints. ColorAt checks the range and then
 * scales those steps by the distance from StartValue.
 */
using System;

namespace DorvaLin.Core.Base.Resource
{
    public class LinearColorInterpolator : IColorInterpolator
    {
        /// <summary>
        /// Change in each channel per unit of value; for example, red going from 0 to 200 over
        /// values 0 to 10 gives a step of 20.
        /// </summary>
        private double _stepA;
        private double _stepR;
        private double _stepG;
        private double _stepB;

        public Color StartColor { get; private set; }
        public Color EndColor { get; private set; }
        public double StartValue { get; private set; }
        public double EndValue { get; private set; }

        public LinearColorInterpolator(double startValue, Color startColor, double endValue, Color endColor)
        {
            // The steps are computed from the parameters rather than the properties, so it does
            // not matter that the boundaries are stored afterwards.
            CalculateComponentSteps(startValue, startColor, endValue, endColor);
            StoreBoundaries(startValue, startColor, endValue, endColor);
        }

        private void CalculateComponentSteps(double startValue, Color startColor, double endValue, Color endColor)
        {
            int differenceA = endColor.Alpha - startColor.Alpha;
            int differenceR = endColor.Red - startColor.Red;
            int differenceG = endColor.Green - startColor.Green;
            int differenceB = endColor.Blue - startColor.Blue;
            double difference = endValue - startValue;

            _stepA = differenceA / difference;
            _stepR = differenceR / difference;
            _stepG = differenceG / difference;
            _stepB = differenceB / difference;
        }

        private void StoreBoundaries(double startValue, Color startColor, double endValue, Color endColor)
        {
            StartValue = startValue;
            StartColor = startColor;
            EndValue = endValue;
            EndColor = endColor;
        }

        public Color ColorAt(double value)
        {
            CheckValueRange(value);

            // Example: red 0 to 200 over values 0 to 10, with value 2.5, gives 0 + 20 * 2.5 = 50.
            return CalculateInterpolatedValue(value);
        }

        private void CheckValueRange(double value)
        {
            if (value < StartValue || value > EndValue)
            {
                throw new ArgumentException("Value should be between " + StartValue + " and " + EndValue);
            }
        }

        private Color CalculateInterpolatedValue(double value)
        {
            double actualA = value - StartValue;
            // The byte cast truncates the fractional part, so a result of 49.9 becomes 49.
            byte a = (byte) (StartColor.Alpha + _stepA*actualA);
            byte r = (byte) (StartColor.Red + _stepR*actualA);
            byte g = (byte) (StartColor.Green + _stepG*actualA);
            byte b = (byte) (StartColor.Blue + _stepB*actualA);
            // Color's constructor takes alpha as its last argument, after red, green and blue.
            return new Color(r, g, b, a);
        }
    }
}
