/*
 * Loads the font file for each CrossFontStyle from the app's assets and caches it in a static
 * dictionary shared by all callers, so each style's file is loaded at most once after a successful
 * load.
 */
using Android.Content;
using Android.Graphics;
using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Drawing;

namespace DorvaLin.Android.Core.Util
{
    public class TypefaceProvider
    {
        private static readonly Dictionary<CrossFontStyle, Typeface> TypefaceCache = new Dictionary<CrossFontStyle, Typeface>();

        public static Typeface Get(Context context, CrossFontStyle style)
        {
            if (!TypefaceCache.TryGetValue(style, out var typeface))
            {
                string appendName;
                // Any style not listed here uses the Light file.
                switch (style)
                {
                    case CrossFontStyle.LightItalic:
                        appendName = "LightItalic";
                        break;
                    case CrossFontStyle.Regular:
                        appendName = "Regular";
                        break;
                    case CrossFontStyle.RegularItalic:
                        appendName = "Italic";
                        break;
                    default:
                        appendName = "Light";
                        break;
                }

                try
                {
                    // The file is looked up under fonts/ in the assets, with the suffix picked
                    // above, so RegularItalic maps to a name ending in -Italic.ttf.
                    typeface = Typeface.CreateFromAsset(context.Assets, $"fonts/Lato-{appendName}.ttf");
                    TypefaceCache[style] = typeface;
                }
                catch (Exception)
                {
                    // A failed load returns null and caches nothing, so the next call retries.
                    return null;
                }
            }
            return typeface;
        }
    }
}
