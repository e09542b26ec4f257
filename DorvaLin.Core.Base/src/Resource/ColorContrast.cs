using System;

namespace DorvaLin.Core.Base.Resource
{
    /// <summary>
    /// Contrast between colours (WCAG 2): the text colour for a coloured background is picked by it.
    /// </summary>
    public static class ColorContrast
    {
        /// <summary>
        /// (lighter + 0.05) / (darker + 0.05) of the two relative luminances: 1 for equal colours, 21 for black on
        /// white.
        /// </summary>
        public static double GetContrastRatio(this Color color, Color other)
        {
            var first = RelativeLuminance(color);
            var second = RelativeLuminance(other);
            return (Math.Max(first, second) + 0.05) / (Math.Min(first, second) + 0.05);
        }

        /// <summary>
        /// The dark text where the background is lighter than the threshold colour, else the light text (e.g. a
        /// field value on its value colour, a custom tag).
        /// </summary>
        public static Color SelectForegroundColorConsideringThresholdContrast(this Color background, Color threshold, Color darkForeground, Color lightForeground)
        {
            return RelativeLuminance(background) > RelativeLuminance(threshold) ? darkForeground : lightForeground;
        }

        /// <summary>
        /// The preferred text colour while its contrast against the background reaches the minimum ratio, else the
        /// fallback (badges, headline, app tiles, tags).
        /// </summary>
        public static Color SelectForegroundColorConsideringMinimumContast(this Color background, Color preferredForeground, double minimumContrastRatio, Color fallbackForeground)
        {
            return background.GetContrastRatio(preferredForeground) >= minimumContrastRatio ? preferredForeground : fallbackForeground;
        }

        /// <summary>
        /// The dark text on a light background, else the light text, by the brightness web pages use
        /// ((299 R + 587 G + 114 B) / 1000, light from 128 on; metric tiles).
        /// </summary>
        public static Color SelectForegroundColorByWebCompatibleLuminance(this Color background, Color darkForeground, Color lightForeground)
        {
            var brightness = (299 * background.Red + 587 * background.Green + 114 * background.Blue) / 1000d;
            return brightness >= 128 ? darkForeground : lightForeground;
        }

        // The relative luminance of WCAG 2 (sRGB channels linearised, weighted by the eye's sensitivity).
        private static double RelativeLuminance(Color color)
        {
            return 0.2126 * Linear(color.Red) + 0.7152 * Linear(color.Green) + 0.0722 * Linear(color.Blue);
        }

        private static double Linear(byte channel)
        {
            var value = channel / 255d;
            return value <= 0.03928 ? value / 12.92 : Math.Pow((value + 0.055) / 1.055, 2.4);
        }
    }
}
