/*
 * Immutable width and height pair with value equality; Expand and Shrink return new sizes and
 * never clamp, so shrinking can go below zero, which IsEmpty then reports.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Geometry
{
    /// <summary>
    /// Width and height in device independent units.
    /// </summary>
    public readonly struct CrossSize : IEquatable<CrossSize>
    {
        public static CrossSize Empty { get; } = new CrossSize(0, 0);

        public CrossSize(double size) : this(size, size)
        {
        }

        public CrossSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }

        public double Height { get; }

        /// <summary>
        /// Either side at or below zero makes the size empty: 5x0 and -1x3 are empty, and so is
        /// Empty itself.
        /// </summary>
        public bool IsEmpty => Width <= 0 || Height <= 0;

        public CrossSize Expand(double width, double height)
        {
            return new CrossSize(Width + width, Height + height);
        }

        public CrossSize Shrink(double width, double height)
        {
            return new CrossSize(Width - width, Height - height);
        }

        public bool Equals(CrossSize other)
        {
            // double.Equals, unlike ==, treats NaN as equal to NaN, so two NaN sizes compare
            // equal.
            return Width.Equals(other.Width) && Height.Equals(other.Height);
        }

        public override bool Equals(object obj)
        {
            return obj is CrossSize other && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (Width.GetHashCode() * 397) ^ Height.GetHashCode();
            }
        }

        public static bool operator ==(CrossSize left, CrossSize right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(CrossSize left, CrossSize right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            // The numbers are formatted with the current culture, e.g. 3.5x2 or 3,5x2.
            return $"{Width}x{Height}";
        }
    }
}
