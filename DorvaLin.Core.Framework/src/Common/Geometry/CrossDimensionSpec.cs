/*
 * Describes the limit a container puts on a child along one axis as a mode plus a dimension.
 * Public factories give exact, at-most and three unspecified modes, while the protected
 * constructor for subclasses reaches only Exact, AtMost or plain Unspecified. Equality compares
 * mode and dimension, and Equals(object) also demands the same runtime type, so a subclass
 * instance never equals a base instance through it.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Geometry
{
    /// <summary>
    /// What a container allows a child along one axis: an exact dimension, an upper bound, or
    /// nothing (with an optional best fit hint).
    /// </summary>
    public class CrossDimensionSpec : IEquatable<CrossDimensionSpec>
    {
        /// <summary>
        /// unspecified wins over isAtMost: (true, true, 10) gives Unspecified, (false, true, 10)
        /// gives AtMost 10, and (false, false, 10) gives Exact 10.
        /// </summary>
        protected CrossDimensionSpec(bool unspecified, bool isAtMost, double dimension)
            : this(unspecified ? CrossDimensionSpecMode.Unspecified : isAtMost ? CrossDimensionSpecMode.AtMost : CrossDimensionSpecMode.Exact, dimension)
        {
        }

        private CrossDimensionSpec(CrossDimensionSpecMode mode, double dimension)
        {
            Mode = mode;
            Dimension = dimension;
        }

        public CrossDimensionSpecMode Mode { get; }

        public double Dimension { get; }

        /// <summary>
        /// True for all three unspecified modes, so code that checks only this treats a best fit or
        /// smallest fit hint as no limit at all.
        /// </summary>
        public bool Unspecified => Mode == CrossDimensionSpecMode.Unspecified
                                   || Mode == CrossDimensionSpecMode.UnspecifiedWithBestFitDimension
                                   || Mode == CrossDimensionSpecMode.UnspecifiedSmallestFit;

        public bool IsAtMost => Mode == CrossDimensionSpecMode.AtMost;

        public static CrossDimensionSpec CreateExact(double dimension)
        {
            return new CrossDimensionSpec(CrossDimensionSpecMode.Exact, dimension);
        }

        public static CrossDimensionSpec CreateAtMost(double dimension)
        {
            return new CrossDimensionSpec(CrossDimensionSpecMode.AtMost, dimension);
        }

        public static CrossDimensionSpec CreateUnspecified()
        {
            // Dimension is 0 for the unspecified modes without a hint and means nothing.
            return new CrossDimensionSpec(CrossDimensionSpecMode.Unspecified, 0);
        }

        public static CrossDimensionSpec CreateUnspecifiedWithSmallestFit()
        {
            return new CrossDimensionSpec(CrossDimensionSpecMode.UnspecifiedSmallestFit, 0);
        }

        public static CrossDimensionSpec CreateUnspecifiedWithBestFitDimension(double bestFitDimension)
        {
            // The hint is kept in Dimension, yet Unspecified still reports true.
            return new CrossDimensionSpec(CrossDimensionSpecMode.UnspecifiedWithBestFitDimension, bestFitDimension);
        }

        public bool Equals(CrossDimensionSpec other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            // Unlike Equals(object), this overload ignores the runtime type, so the two can
            // disagree for subclasses.
            return Mode == other.Mode && Dimension.Equals(other.Dimension);
        }

        public override bool Equals(object obj)
        {
            return obj is CrossDimensionSpec other && obj.GetType() == GetType() && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying the mode by 397 before the xor keeps modes with equal dimensions
                // apart; unchecked lets overflow wrap in a checked build.
                return ((int) Mode * 397) ^ Dimension.GetHashCode();
            }
        }

        public override string ToString()
        {
            // An AtMost spec of 120 prints as "AtMost 120".
            return $"{Mode} {Dimension}";
        }
    }
}
