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
    }
}
