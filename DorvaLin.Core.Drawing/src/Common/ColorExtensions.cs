/*
 * Converts the resource color type into an NGraphics Color for use by drawing code.
 */
using NGraphics;

namespace DorvaLin.Core.Drawing.Common
{
    public static class ColorExtensions
    {
        public static Color ToNGraphicsColor(this DorvaLin.Core.Base.Resource.Color crossColor)
        {
            // Transparent maps to the NGraphics Clear constant instead of a channel-by-channel
            // copy.
            if (crossColor.Equals(Base.Resource.Color.Transparent))
                return Colors.Clear;

            return new Color
            {
                A = crossColor.Alpha,
                R = crossColor.Red,
                G = crossColor.Green,
                B = crossColor.Blue
            };
        }
    }
}
