using Android.Graphics;
using DorvaLin.Core.Framework.Common.Drawing;

namespace DorvaLin.Android.Core.Util
{
    public static class CrossFontExtensions
    {
        /// <summary>
        /// Regular is the bold weight of the app's light font; Light maps to Normal.
        /// </summary>
        public static TypefaceStyle ToNativeFontStyle(this CrossFontStyle style)
        {
            switch (style)
            {
                case CrossFontStyle.Regular:
                    return TypefaceStyle.Bold;
                case CrossFontStyle.RegularItalic:
                    return TypefaceStyle.BoldItalic;
                case CrossFontStyle.LightItalic:
                    return TypefaceStyle.Italic;
                default:
                    return TypefaceStyle.Normal;
            }
        }
    }
}
