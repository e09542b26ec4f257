/*
 * Picks white or black text for a background color from its weighted luminance, using white at 128
 * or below.
 */
namespace DorvaLin.Core.Drawing.Common
{
    public static class ColorExtension
    {
        public static NGraphics.Color CalculateFontColorFromBackgroundColor(this NGraphics.Color color)
        {
            double luminance = 0.2126*color.R + 0.7152*color.G + 0.0722*color.B;
            if (luminance <= 128)
                return NGraphics.Colors.White;
            return NGraphics.Colors.Black;
        }
    }
}
