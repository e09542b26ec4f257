using System;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.Framework.Rendering.Canvas
{
    /// <summary>
    /// Fill of a shape. Clear fills nothing.
    /// </summary>
    public class CrossBrush : IEquatable<CrossBrush>
    {
        public static CrossBrush Clear { get; } = new CrossBrush(Color.Transparent);

        private CrossBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; }

        public static CrossBrush CreateSolid(Color color)
        {
            return new CrossBrush(color);
        }

        public bool Equals(CrossBrush other)
        {
            return !ReferenceEquals(null, other) && Color.Equals(other.Color);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CrossBrush);
        }

        public override int GetHashCode()
        {
            return Color.GetHashCode();
        }
    }
}
