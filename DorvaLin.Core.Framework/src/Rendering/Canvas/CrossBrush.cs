/*
 * Immutable fill value, made through two factories. CreateSolid sets only Color. CreateGradient
 * also sets an end color and a direction. Equality compares all three parts, so a solid brush
 * never equals a gradient brush with the same start color.
 */
using System;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;

namespace DorvaLin.Core.Framework.Rendering.Canvas
{
    /// <summary>
    /// Fill of a shape. Clear fills nothing. A gradient brush runs from Color to GradientEndColor
    /// in its GradientDirection.
    /// </summary>
    public class CrossBrush : IEquatable<CrossBrush>
    {
        /// <summary>
        /// One shared instance with a transparent color. It equals any brush made with CreateSolid
        /// of a transparent color.
        /// </summary>
        public static CrossBrush Clear { get; } = new CrossBrush(Color.Transparent);

        private CrossBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; }

        /// <summary>
        /// A solid brush leaves this at Color's default value and GradientDirection at null. A null
        /// direction is therefore what marks a brush as solid.
        /// </summary>
        public Color GradientEndColor { get; private set; }

        public CrossGradientDirection? GradientDirection { get; private set; }

        public static CrossBrush CreateSolid(Color color)
        {
            return new CrossBrush(color);
        }

        public static CrossBrush CreateGradient(Color startColor, Color endColor, CrossGradientDirection direction)
        {
            return new CrossBrush(startColor) { GradientEndColor = endColor, GradientDirection = direction };
        }

        public bool Equals(CrossBrush other)
        {
            return !ReferenceEquals(null, other) && Color.Equals(other.Color)
                && GradientDirection == other.GradientDirection && GradientEndColor.Equals(other.GradientEndColor);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CrossBrush);
        }

        public override int GetHashCode()
        {
            // Only Color is hashed. This agrees with Equals, since equal brushes share Color.
            // Gradients that differ only in end color or direction share a hash but still compare
            // unequal.
            return Color.GetHashCode();
        }
    }
}
