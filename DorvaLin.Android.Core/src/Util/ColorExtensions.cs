/*
 * Converts colors between the app's cross-platform Color and Android's Color, component by
 * component, and lets a TextView take the cross-platform type directly.
 */
using Android.Widget;
using AndroidColor = Android.Graphics.Color;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Android.Core.Util
{
    public static class ColorExtensions
    {
        public static AndroidColor ToAndroidColor(this Color crossColor)
        {
            // Transparent is matched first and mapped to the platform constant. Every other color
            // is rebuilt from its red, green, blue and alpha parts.
            if (crossColor.Equals(Color.Transparent))
            {
                return AndroidColor.Transparent;
            }
            
            return new AndroidColor(crossColor.Red, crossColor.Green, crossColor.Blue, crossColor.Alpha);
        }

        public static Color ToCrossColor(this AndroidColor color)
        {
            if (color.Equals(AndroidColor.Transparent))
            {
                return Color.Transparent;
            }

            return new Color(color.R, color.G, color.B, color.A);
        }

        public static void SetTextColor(this TextView textView, Color crossColor)
        {
            textView.SetTextColor(crossColor.ToAndroidColor());
        }
    }
}
