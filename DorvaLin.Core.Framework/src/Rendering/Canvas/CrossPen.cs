/*
 * Immutable outline value made up of color, width and a hairline flag. Pens come only from Create
 * or the shared Clear instance. Both set the hairline flag to false. Equality compares all three
 * fields.
 */
using System;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.Framework.Rendering.Canvas
{
    /// <summary>
    /// Outline of a shape: color and width. Clear draws no outline; a hairline pen is always one
    /// pixel wide.
    /// </summary>
    public class CrossPen : IEquatable<CrossPen>
    {
        /// <summary>
        /// Shared instance with a transparent color and zero width.
        /// </summary>
        public static CrossPen Clear { get; } = new CrossPen(Color.Transparent, 0, false);

        private CrossPen(Color color, double width, bool hairline)
        {
            Color = color;
            Width = width;
            Hairline = hairline;
        }

        public Color Color { get; }

        public double Width { get; }

        public bool Hairline { get; }

        public static CrossPen Create(Color color, double width = 1)
        {
            // Pens made here are never hairline. The width defaults to 1 when it is left out.
            return new CrossPen(color, width, false);
        }

        public bool Equals(CrossPen other)
        {
            // Width uses double.Equals, so two NaN widths count as equal.
            return !ReferenceEquals(null, other) && Color.Equals(other.Color) && Width.Equals(other.Width) && Hairline == other.Hairline;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CrossPen);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 spreads Color's hash before Width's hash is XORed in.
                // Hairline is left out of the hash. That still agrees with Equals, because equal
                // pens also have equal Color and Width.
                return (Color.GetHashCode() * 397) ^ Width.GetHashCode();
            }
        }
    }
}
