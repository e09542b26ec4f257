// Stand-in for the Android host API: text measuring on Paint and transfer modes (Xfermode, PorterDuffXfermode). The
// host has no fonts: a character is taken to be half the text size wide, and a line's bounds are that width by the
// text size.
using System;
using Android.Runtime;

namespace Android.Graphics
{
    public partial class Paint
    {
        public Xfermode Xfermode { get; private set; }

        public Xfermode SetXfermode(Xfermode xfermode)
        {
            Xfermode = xfermode;
            return xfermode;
        }

        public float MeasureText(string text) => text == null ? 0 : text.Length * TextSize / 2f;

        public float MeasureText(string text, int start, int end) => (end - start) * TextSize / 2f;

        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            bounds.Set(0, (int)-Math.Ceiling(TextSize), (int)Math.Ceiling(MeasureText(text, start, end)), 0);
        }
    }

    [Register("android/graphics/Xfermode", DoNotGenerateAcw = true)]
    public class Xfermode : Java.Lang.Object
    {
    }

    [Register("android/graphics/PorterDuffXfermode", DoNotGenerateAcw = true)]
    public class PorterDuffXfermode : Xfermode
    {
        public PorterDuffXfermode(PorterDuff.Mode mode)
        {
            Mode = mode;
        }

        public PorterDuff.Mode Mode { get; }
    }
}

namespace Android.Views
{
    public partial class ViewPropertyAnimator
    {
        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable) => WithEndAction(runnable.Run);

        public ViewPropertyAnimator WithStartAction(Java.Lang.IRunnable runnable) => WithStartAction(runnable.Run);
    }
}

namespace Android.Text
{
    public static partial class TextUtils
    {
        // The text as it fits in the width by the paint's measure, cut with an ellipsis where it does not.
        public static string Ellipsize(string text, TextPaint paint, float avail, TruncateAt where)
        {
            if (text == null || paint.MeasureText(text) <= avail)
            {
                return text;
            }
            const string Ellipsis = "\u2026";
            for (int keep = text.Length - 1; keep >= 0; keep--)
            {
                string candidate = where == TruncateAt.Start ? Ellipsis + text.Substring(text.Length - keep)
                    : where == TruncateAt.Middle ? text.Substring(0, (keep + 1) / 2) + Ellipsis + text.Substring(text.Length - keep / 2)
                    : text.Substring(0, keep) + Ellipsis;
                if (paint.MeasureText(candidate) <= avail)
                {
                    return candidate;
                }
            }
            return "";
        }
    }
}

namespace Android.Views
{
    public enum LayerType
    {
        None = 0,
        Software = 1,
        Hardware = 2,
    }

    public partial class View
    {
        public LayerType LayerType { get; private set; }

        public void SetLayerType(LayerType layerType, Android.Graphics.Paint paint)
        {
            LayerType = layerType;
        }
    }
}

namespace Android.Graphics
{
    public partial class Canvas
    {
        // Draws the bitmap with its top left corner at (left, top): onto the pixels of the bitmap the canvas draws into.
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            _target?.Draw(bitmap, (int)Math.Round(left + _dx), (int)Math.Round(top + _dy));
        }
    }
}
