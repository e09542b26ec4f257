/*
 * Wraps a double with implicit conversions both ways, so doubles and dimensions mix freely in
 * calls and arithmetic; equality, hashing and text all come from the wrapped value.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Geometry
{
    /// <summary>
    /// A length in device independent units; converts to and from double.
    /// </summary>
    public readonly struct CrossDimension : IEquatable<CrossDimension>
    {
        public static CrossDimension Zero { get; } = new CrossDimension(0);

        public CrossDimension(double value)
        {
            Value = value;
        }

        public double Value { get; }

        public static CrossDimension Max(CrossDimension first, CrossDimension second)
        {
            // Ties return the first argument; if either value is NaN the comparison is false and
            // the second is returned.
            return first.Value >= second.Value ? first : second;
        }

        public static implicit operator CrossDimension(double value)
        {
            return new CrossDimension(value);
        }

        public static implicit operator double(CrossDimension dimension)
        {
            return dimension.Value;
        }

        public bool Equals(CrossDimension other)
        {
            // double.Equals treats NaN as equal to NaN, unlike ==.
            return Value.Equals(other.Value);
        }

        public override bool Equals(object obj)
        {
            return obj is CrossDimension other && Equals(other);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            // Formats with the current culture, so 1.5 can print as 1,5.
            return Value.ToString();
        }
    }
}
