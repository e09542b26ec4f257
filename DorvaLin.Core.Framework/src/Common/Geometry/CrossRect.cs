/*
 * Immutable axis-aligned rectangle: Right and Bottom are derived from the origin plus the size,
 * and every operation returns a new rectangle instead of changing this one. Offsets move only the
 * origin, Shrink and Expand move single sides, and both Align overloads place a child inside this
 * rectangle through the shared AlignX and AlignY helpers. Equality, hashing and the operators
 * compare origin and size together.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Geometry
{
    /// <summary>
    /// Rectangle given by its top left corner and its size.
    /// </summary>
    public readonly struct CrossRect : IEquatable<CrossRect>
    {
        public static CrossRect Empty { get; } = new CrossRect(0, 0, 0, 0);

        public CrossRect(double x, double y, double width, double height) : this(new CrossPoint(x, y), new CrossSize(width, height))
        {
        }

        public CrossRect(CrossPoint origin, CrossSize size)
        {
            Origin = origin;
            Size = size;
        }

        public CrossPoint Origin { get; }

        public CrossSize Size { get; }

        public double Left => Origin.X;

        public double Top => Origin.Y;

        public double Width => Size.Width;

        public double Height => Size.Height;

        public double Right => Left + Width;

        public double Bottom => Top + Height;

        public CrossPoint TopLeft => Origin;

        public CrossPoint TopRight => new CrossPoint(Right, Top);

        public CrossPoint BottomLeft => new CrossPoint(Left, Bottom);

        public CrossPoint BottomRight => new CrossPoint(Right, Bottom);

        /// <summary>
        /// Halves the size from the origin: a rect at (10, 20) sized 30x40 has its center at (25,
        /// 40).
        /// </summary>
        public CrossPoint Center => new CrossPoint(Left + Width / 2, Top + Height / 2);

        public bool Contains(CrossPoint point)
        {
            // Edges count as inside: for (0, 0, 10, 10) the point (10, 5) is contained.
            return point.X >= Left && point.X <= Right && point.Y >= Top && point.Y <= Bottom;
        }

        public bool Intersects(CrossRect other)
        {
            // Strict comparisons, so rectangles that only touch do not intersect: (0, 0, 10, 10)
            // and (10, 0, 5, 5) fail on 10 < 10, although Contains counts that shared edge as
            // inside.
            return Left < other.Right && other.Left < Right && Top < other.Bottom && other.Top < Bottom;
        }

        public CrossRect Offset(double offset)
        {
            return new CrossRect(Origin.Offset(offset), Size);
        }

        public CrossRect Offset(double dx, double dy)
        {
            return new CrossRect(Origin.Offset(dx, dy), Size);
        }

        /// <summary>
        /// Moves every side inwards by the amount.
        /// </summary>
        public CrossRect Shrink(double amount)
        {
            return Shrink(amount, amount, amount, amount);
        }

        /// <summary>
        /// Moves the left and right sides inwards by horizontal and the top and bottom by vertical.
        /// </summary>
        public CrossRect Shrink(double horizontal, double vertical)
        {
            return Shrink(horizontal, vertical, horizontal, vertical);
        }

        public CrossRect Shrink(double left = 0, double top = 0, double right = 0, double bottom = 0)
        {
            // Nothing clamps the result: shrinking a 10-wide rect by 6 on each side gives a Width
            // of -2.
            return new CrossRect(Left + left, Top + top, Width - left - right, Height - top - bottom);
        }

        /// <summary>
        /// Moves the left and right sides outwards by horizontal and the top and bottom by vertical.
        /// </summary>
        public CrossRect Expand(double horizontal, double vertical)
        {
            return Expand(horizontal, vertical, horizontal, vertical);
        }

        public CrossRect Expand(double left = 0, double top = 0, double right = 0, double bottom = 0)
        {
            // Mirror of Shrink: Expand(2, 3) on (10, 10, 20, 20) gives (8, 7, 24, 26), each side
            // moving out by its own amount.
            return new CrossRect(Left - left, Top - top, Width + left + right, Height + top + bottom);
        }

        /// <summary>
        /// Places a rectangle of the given size inside this one; the offsets move it from the
        /// aligned position.
        /// </summary>
        public CrossRect Align(CrossSize size, CrossHorizontalAlignment horizontal = CrossHorizontalAlignment.Left, double horizontalOffset = 0,
            CrossVerticalAlignment vertical = CrossVerticalAlignment.Top, double verticalOffset = 0)
        {
            // Offsets are added after alignment, and the result keeps the requested size even when
            // it is larger than this rectangle.
            return new CrossRect(AlignX(size.Width, horizontal) + horizontalOffset, AlignY(size.Height, vertical) + verticalOffset, size.Width, size.Height);
        }

        /// <summary>
        /// Places the rectangle inside this one along the given axes; an axis without alignment
        /// keeps the rectangle's own position.
        /// </summary>
        public CrossRect Align(CrossRect rect, CrossHorizontalAlignment? horizontal = null, CrossVerticalAlignment? vertical = null)
        {
            // A null axis keeps the rect's own Left or Top as given, so that coordinate is not
            // moved into this rectangle.
            var x = horizontal.HasValue ? AlignX(rect.Width, horizontal.Value) : rect.Left;
            var y = vertical.HasValue ? AlignY(rect.Height, vertical.Value) : rect.Top;
            return new CrossRect(x, y, rect.Width, rect.Height);
        }

        private double AlignX(double width, CrossHorizontalAlignment horizontal)
        {
            // Center splits the spare width: in Left 0, Width 100, a 40-wide child starts at 30,
            // and Right puts it at 60; a 120-wide child centred starts at -10. Left and any other
            // value take the default.
            switch (horizontal)
            {
                case CrossHorizontalAlignment.Center:
                    return Left + (Width - width) / 2;
                case CrossHorizontalAlignment.Right:
                    return Right - width;
                default:
                    return Left;
            }
        }

        private double AlignY(double height, CrossVerticalAlignment vertical)
        {
            // Same scheme vertically, with Middle as the centring value.
            switch (vertical)
            {
                case CrossVerticalAlignment.Middle:
                    return Top + (Height - height) / 2;
                case CrossVerticalAlignment.Bottom:
                    return Bottom - height;
                default:
                    return Top;
            }
        }

        public bool Equals(CrossRect other)
        {
            return Origin.Equals(other.Origin) && Size.Equals(other.Size);
        }

        public override bool Equals(object obj)
        {
            return obj is CrossRect other && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the product wrap instead of throwing when overflow checking is
                // on; the factor keeps equal origin and size hashes from cancelling to zero under
                // XOR.
                return (Origin.GetHashCode() * 397) ^ Size.GetHashCode();
            }
        }

        public static bool operator ==(CrossRect left, CrossRect right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(CrossRect left, CrossRect right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return $"{Origin} {Size}";
        }
    }
}
