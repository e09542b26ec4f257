using System;
using System.Globalization;

namespace DorvaLin.Core.Base.Resource
{
    /// <summary>
    /// A platform-neutral colour with 8-bit red, green, blue and alpha components. Two colours are
    /// equal when all four components are.
    /// </summary>
    public struct Color
    {
        public Color(byte red, byte green, byte blue, byte alpha = 255)
        {
            Red = red;
            Green = green;
            Blue = blue;
            Alpha = alpha;
        }

        /// <summary>
        /// The colour's red, green and blue with another alpha.
        /// </summary>
        public Color(Color color, byte alpha)
            : this(color.Red, color.Green, color.Blue, alpha)
        {
        }

        public static Color Transparent => new Color(0, 0, 0, 0);

        public byte Red { get; }

        public byte Green { get; }

        public byte Blue { get; }

        public byte Alpha { get; }

        /// <summary>
        /// "#AARRGGBB", which <see cref="TryParse"/> reads back.
        /// </summary>
        public string GetHex()
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", Alpha, Red, Green, Blue);
        }

        /// <summary>
        /// Reads "#RRGGBB" (opaque) or "#AARRGGBB"; the leading '#' may be left out. Anything else,
        /// null included, gives false.
        /// </summary>
        public static bool TryParse(string value, out Color color)
        {
            color = default(Color);
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            string hex = value.Trim();
            if (hex.StartsWith("#"))
            {
                hex = hex.Substring(1);
            }

            if ((hex.Length != 6 && hex.Length != 8)
                || !uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint argb))
            {
                return false;
            }

            byte alpha = hex.Length == 8 ? (byte) (argb >> 24) : (byte) 255;
            color = new Color((byte) (argb >> 16), (byte) (argb >> 8), (byte) argb, alpha);
            return true;
        }

        public override string ToString()
        {
            return GetHex();
        }

        /// <summary>
        /// The contrast ratio of the two colours as WCAG defines it, from 1 (same luminance) to 21
        /// (black on white); the order of the two does not matter. Alpha is not considered.
        /// </summary>
        public double ContrastRatio(Color other)
        {
            double luminance = GetRelativeLuminance();
            double otherLuminance = other.GetRelativeLuminance();
            double lighter = Math.Max(luminance, otherLuminance);
            double darker = Math.Min(luminance, otherLuminance);
            return (lighter + 0.05) / (darker + 0.05);
        }

        private double GetRelativeLuminance()
        {
            return 0.2126 * GetLinearComponent(Red) + 0.7152 * GetLinearComponent(Green) + 0.0722 * GetLinearComponent(Blue);
        }

        private static double GetLinearComponent(byte component)
        {
            double value = component / 255.0;
            return value <= 0.03928 ? value / 12.92 : Math.Pow((value + 0.055) / 1.055, 2.4);
        }

        public static bool operator ==(Color left, Color right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Color left, Color right)
        {
            return !left.Equals(right);
        }

        public override bool Equals(object obj)
        {
            return obj is Color other && Red == other.Red && Green == other.Green && Blue == other.Blue && Alpha == other.Alpha;
        }

        public override int GetHashCode()
        {
            return (Alpha << 24) | (Red << 16) | (Green << 8) | Blue;
        }
    }
}
