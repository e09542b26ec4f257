/*
 * Resolves theme attributes, dimensions and drawables for an Android context. Theme lookups share
 * a process-wide cache of the application theme, which is read once from the package manager and
 * applied by wrapping the caller's context. Drawables are found by name. A frame-less animation
 * drawable is replaced by a GIF decoded from a companion raw resource whose name has an "_anim"
 * suffix, and that GIF is started before it is returned.
 */
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using AndroidX.Core.Content;
using System;
using System.IO;

namespace DorvaLin.Android.Core.Util
{
    public static class ContextExtensions
    {
        /// <summary>
        /// Static and filled on first use, so every later call reuses the theme of whichever
        /// context asked first, even when a different context is passed.
        /// </summary>
        private static int? _activeTheme;

        private static int GetActiveTheme(Context context)
        {
            if (!_activeTheme.HasValue)
            {
                var info = context.PackageManager.GetPackageInfo(context.PackageName, PackageInfoFlags.MetaData);
                _activeTheme = info.ApplicationInfo.Theme;
            }

            return _activeTheme.Value;
        }

        public static string GetThemedString(this Context context, int attribute)
        {
            return GetThemedValue(context, attribute).String?.ToString();
        }

        /// <summary>
        /// The wrapper applies the application theme whatever theme the given context has. The true
        /// flag resolves references, so an attribute pointing at another resource yields its final
        /// value. The result of ResolveAttribute is not checked, so an unknown attribute returns
        /// the untouched TypedValue.
        /// </summary>
        public static TypedValue GetThemedValue(this Context context, int attribute)
        {
            context = new ContextThemeWrapper(context, GetActiveTheme(context));

            TypedValue typedValue = new TypedValue();
            context.Theme.ResolveAttribute(attribute, typedValue, true);

            return typedValue;
        }

        public static int GetPixelDimension(this Context context, int attribute)
        {
            var value = GetThemedValue(context, attribute);
            var metrics = context.Resources.DisplayMetrics;

            // ComplexToDimension applies the unit stored in the value, such as dp, sp or px.
            // Math.Round uses banker's rounding, so 2.5 px becomes 2 and 3.5 px becomes 4.
            return (int) Math.Round(TypedValue.ComplexToDimension(value.Data, metrics));
        }

        public static int GetThemedResourceId(this Context context, int attribute)
        {
            return GetThemedValue(context, attribute).ResourceId;
        }

        public static int ConvertPointsToPixels(this Context context, double dimensionInPoints)
        {
            double pixelsDouble = context.Resources.DisplayMetrics.Density * dimensionInPoints;
            double fractional = pixelsDouble % 1;
            // Rounds half up for positive sizes. At density 2.625, 3 points give 7.875 px, whose
            // fraction 0.875 passes the test, so 8 is returned. 10 points give 26.25 px and stay
            // 26.
            if (fractional != 0 && Math.Abs(fractional) >= 0.5)
            {
                return (int)(pixelsDouble + 1);
            }

            return (int)pixelsDouble;
        }

        public static float ConvertPixelsToPoints(this Context context, int dimensionInPixels)
        {
            // The division is done in float, so 42 px at density 2.625 gives 16.0 points with no
            // rounding.
            return dimensionInPixels / context.Resources.DisplayMetrics.Density;
        }

        public static int GetDrawableId(this Context context, string drawableName)
        {
            // GetIdentifier returns 0 when no drawable has that name, and the callers below treat
            // 0 as not found.
            return context.Resources.GetIdentifier(drawableName, "drawable", context.ApplicationContext.PackageName);
        }

        public static Drawable GetDrawable(this Context context, string drawableName)
        {
            var drawableId = GetDrawableId(context, drawableName);

            if (drawableId == 0)
            {
                return null;
            }

            var drawable = ContextCompat.GetDrawable(context, drawableId);
            // A zero-frame animation drawable has nothing to show on its own, so the GIF companion
            // is tried instead.
            if (drawable is AnimationDrawable animatedDrawable && animatedDrawable.NumberOfFrames == 0)
            {
                return GetAnimationDrawable(context, drawableName, drawable);
            }

            return drawable;
        }

        public static global::Android.Graphics.Bitmap GetBitmap(this Context context, string iconName)
        {
            Drawable drawable = context.GetDrawable(iconName);
            if (drawable == null)
                return null;

            // Only a BitmapDrawable yields a bitmap; any other kind returns null.
            return drawable.GetBitmap();
        }

        public static Stream GetDrawableStream(this Context context, string drawableName)
        {
            var drawableId = GetDrawableId(context, drawableName);
            return GetResourceStream(context, drawableId);
        }

        public static Stream GetResourceStream(this Context context, int resourceId)
        {
            if (resourceId == 0)
            {
                return null;
            }

            // Any failure to open the resource is caught and reported as null, the same result as
            // a missing id.
            try
            {
                return context.Resources.OpenRawResource(resourceId);
            }
            catch
            {
                return null;
            }
        }

        private static Drawable GetAnimationDrawable(Context context, string drawableName, Drawable drawable)
        {
            // Falls back to the original drawable when the companion resource is missing, or when
            // its first GIF frame cannot be decoded and Available stays false.
            var animationResourceStream = GetDrawableStream(context, drawableName + "_anim");

            if (animationResourceStream == null)
            {
                return drawable;
            }

            var animatedDrawable = new GifAnimationDrawable(animationResourceStream);
            if (!animatedDrawable.Available)
            {
                return drawable;
            }

            // Started here so the caller receives a running animation, while the remaining frames
            // keep arriving from the GIF decode.
            animatedDrawable.Start();
            return animatedDrawable;
        }
    }
}
