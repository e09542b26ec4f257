// Stand-in for NGraphics colours (Color, Colors), written from the drawing parts' callers.
using System;

namespace NGraphics
{
    public struct Color : IEquatable<Color>
    {
        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public byte A { get; set; }

        public Color(byte r, byte g, byte b, byte a = 255)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        /// <summary>
        /// The same colour with the given opacity (0 to 1), e.g. 0.9 gives alpha 229.
        /// </summary>
        public Color WithAlpha(double alpha)
        {
            var clamped = Math.Max(0.0, Math.Min(1.0, alpha));
            return new Color(R, G, B, (byte) Math.Round(clamped * 255.0));
        }

        public bool Equals(Color other)
        {
            return R == other.R && G == other.G && B == other.B && A == other.A;
        }

        public override bool Equals(object obj)
        {
            return obj is Color other && Equals(other);
        }

        public override int GetHashCode()
        {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }

        public override string ToString()
        {
            return $"#{A:X2}{R:X2}{G:X2}{B:X2}";
        }
    }

    public static class Colors
    {
        public static Color Black => new Color(0, 0, 0);

        public static Color White => new Color(255, 255, 255);

        public static Color Clear => new Color(0, 0, 0, 0);
    }
}
