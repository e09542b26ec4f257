using Android.Graphics;
using DorvaLin.Core.Framework.Common.Drawing;

namespace DorvaLin.Android.Core.Util
{
    public static class CrossFontExtensions
    {
        /// <summary>
        /// Any style not listed, including regular, maps to Normal.
        /// </summary>
        public static TypefaceStyle ToNativeFontStyle(this CrossFontStyle style)
        {
            switch (style)
            {
                case CrossFontStyle.Bold:
                    return TypefaceStyle.Bold;
                case CrossFontStyle.BoldItalic:
                    return TypefaceStyle.BoldItalic;
                case CrossFontStyle.Italic:
                    return TypefaceStyle.Italic;
                default:
                    return TypefaceStyle.Normal;
            }
        }
    }
}
