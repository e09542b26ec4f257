/*
 * Extension methods that compare doubles within an absolute tolerance, 0.00001 by default. With
 * that default, 1.0 and 1.000005 count as equal but 1.0 and 1.00002 do not; NaN never counts as
 * equal.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel
{
    public static class DoubleEqualityExtension
    {
        private const double DEFAULT_TOLERANCE = 0.00001;

        public static bool EqualWithTolerance(this double a, double b, double tolerance = DEFAULT_TOLERANCE)
        {
            // The comparison is strict, so a difference exactly equal to the tolerance counts as
            // unequal.
            return Math.Abs(a - b) < tolerance;
        }

        public static bool NotEqualWithTolerance(this double a, double b, double tolerance = DEFAULT_TOLERANCE)
        {
            return !EqualWithTolerance(a, b, tolerance);
        }
    }
}
