/*
 * Chains several interpolators into one piecewise gradient whose range runs from the first
 * segment's StartValue to the last segment's EndValue. The constructor rejects a chain in which
 * any segment's end value and end colour differ from the next segment's start. ColorAt hands a
 * value to the first segment whose range contains it. Subclasses can replace the chain through
 * StoreInterpolators.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.Base.Resource
{
    public class MultiColorInterpolator : IColorInterpolator
    {
        private List<IColorInterpolator> _interpolators = new List<IColorInterpolator>();

        public Color StartColor
        {
            // First() and Last() throw InvalidOperationException when the chain is empty, so all
            // four boundary properties require at least one segment.
            get { return _interpolators.First().StartColor; }
        }

        public Color EndColor
        {
            get { return _interpolators.Last().EndColor; }
        }

        public double StartValue
        {
            get { return _interpolators.First().StartValue; }
        }

        public double EndValue
        {
            get { return _interpolators.Last().EndValue; }
        }

        public MultiColorInterpolator(params IColorInterpolator[] values)
        {
            StoreInterpolators(values);
        }

        protected void StoreInterpolators(params IColorInterpolator[] values)
        {
            CheckContinuity(values);

            _interpolators = values.ToList();
        }

        private static void CheckContinuity(params IColorInterpolator[] values)
        {
            // The loop starts at 1 and compares neighbouring pairs, so an empty array or a single
            // segment always passes.
            for (int i = 1; i < values.Length; i++)
            {
                IColorInterpolator interpolatorA = values[i - 1];
                IColorInterpolator interpolatorB = values[i];

                if (NotEqual(interpolatorA.EndValue, interpolatorB.StartValue) ||
                    !interpolatorA.EndColor.Equals(interpolatorB.StartColor))
                {
                    throw new ArgumentException("The " + (i - 1) + ". and the " + i +
                                                ". interpolators are not continous!");
                }
            }
        }

        private static bool NotEqual(double endValue, double startValue)
        {
            // Allows a gap of up to 0.00001 so that rounding in the boundary values does not break
            // continuity.
            return Math.Abs(endValue - startValue) > 0.00001;
        }

        public virtual Color ColorAt(double value)
        {
            // A boundary value shared by two segments goes to the earlier one; continuity makes
            // both give the same colour at that point.
            foreach (var interpolator in _interpolators)
            {
                if (ContainValue(interpolator, value))
                {
                    return interpolator.ColorAt(value);
                }
            }

            // Reached when no segment contains the value, i.e. it lies outside the whole chain.
            throw new ArgumentException("Value should be between " + StartValue + " and " + EndValue);
        }

        private static bool ContainValue(IColorInterpolator interpolator, double value)
        {
            return interpolator.StartValue <= value && value <= interpolator.EndValue;
        }
    }
}
