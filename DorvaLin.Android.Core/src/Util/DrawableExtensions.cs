/*
 * Extracts the bitmap from a bitmap drawable and produces tinted drawables from the app's Color
 * type.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.Core.Graphics.Drawable;
using Color = DorvaLin.Core.Base.Resource.Color;

namespace DorvaLin.Android.Core.Util
{
    public static class DrawableExtensions
    {
        public static Bitmap GetBitmap(this Drawable drawable)
        {
            // Returns null for a null drawable or for any drawable that is not a bitmap drawable.
            return (drawable as BitmapDrawable)?.Bitmap;
        }

        public static Drawable Tint(this Drawable drawable, Color tintColor)
        {
            if (drawable == null)
                return null;

            // Mutate gives the wrapper its own state, so the tint does not leak into other
            // drawables loaded from the same resource. Callers must use the returned drawable, not
            // the one passed in.
            var result = DrawableCompat.Wrap(drawable).Mutate();
            DrawableCompat.SetTint(result, (int)tintColor.ToAndroidColor());
            return result;
        }
    }
}
