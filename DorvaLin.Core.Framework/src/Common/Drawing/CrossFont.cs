/*
 * Value object for a font, created only through the Create factories; two fonts are equal when
 * size and style match, so they can serve as dictionary keys.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Drawing
{
    /// <summary>
    /// Font size in points and style.
    /// </summary>
    public class CrossFont : IEquatable<CrossFont>
    {
        private CrossFont(double size, CrossFontStyle style)
        {
            Size = size;
            Style = style;
        }

        public double Size { get; }

        public CrossFontStyle Style { get; }

        public static CrossFont Create(double size, CrossFontStyle style = CrossFontStyle.Regular)
        {
            return new CrossFont(size, style);
        }

        public static CrossFont Create(CrossFontSize size, CrossFontStyle style = CrossFontStyle.Regular)
        {
            // The enum's underlying integer becomes the point size directly.
            return new CrossFont((int) size, style);
        }

        public bool Equals(CrossFont other)
        {
            // Size uses double.Equals, so two NaN sizes count as equal.
            return !ReferenceEquals(null, other) && Size.Equals(other.Size) && Style == other.Style;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CrossFont);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes the size hash with the style's integer value; unchecked lets the multiply
                // wrap instead of throwing even in a checked build.
                return (Size.GetHashCode() * 397) ^ (int) Style;
            }
        }
    }
}
