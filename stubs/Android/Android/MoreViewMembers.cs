// Stand-in for the Android host API: further members the app's views call: recycler adapter swapping, text view
// paint and styled typefaces, image view colour filters (PorterDuff) and maximum height, minimum sizes, forced
// layout, external storage folders, and the unboxing of a java.lang.Float.
using System;
using Android.Graphics;
using Android.Runtime;

namespace Android.Graphics
{
    [Register("android/graphics/PorterDuff", DoNotGenerateAcw = true)]
    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            Clear = 0,
            Src = 1,
            Dst = 2,
            SrcOver = 3,
            DstOver = 4,
            SrcIn = 5,
            DstIn = 6,
            SrcOut = 7,
            DstOut = 8,
            SrcAtop = 9,
            DstAtop = 10,
            Xor = 11,
            Multiply = 13,
            Screen = 14,
        }
    }

    // Tints with one colour by a PorterDuff mode.
    [Register("android/graphics/PorterDuffColorFilter", DoNotGenerateAcw = true)]
    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
        {
            Color = color;
            Mode = mode;
        }

        public Color Color { get; }

        public PorterDuff.Mode Mode { get; }
    }
}

namespace Android.Views
{
    public partial class View
    {
        public int MinimumWidth { get; private set; }

        public int MinimumHeight { get; private set; }

        public void SetMinimumWidth(int minWidth) => MinimumWidth = minWidth;

        public void SetMinimumHeight(int minHeight) => MinimumHeight = minHeight;

        // Marks the view for layout in the next pass, without asking its parents.
        public void ForceLayout()
        {
            IsLayoutForced = true;
        }

        public bool IsLayoutForced { get; private set; }
    }
}

namespace Android.Widget
{
    public partial class TextView
    {
        Android.Text.TextPaint _paint;

        public Android.Text.TextPaint Paint => _paint ??= new Android.Text.TextPaint { TextSize = TextSize };

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
            SetTypeface(Typeface.Create(tf?.Family, style));
        }
    }

    public partial class ImageView
    {
        public int MaxHeight { get; private set; } = int.MaxValue;

        public ColorFilter ColorFilter { get; private set; }

        public void SetMaxHeight(int maxHeight) => MaxHeight = maxHeight;

        public void SetColorFilter(ColorFilter cf) => ColorFilter = cf;

        public void SetColorFilter(Color color) => SetColorFilter(color, PorterDuff.Mode.SrcAtop);

        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        public void SwapAdapter(Adapter adapter, bool removeAndRecycleExistingViews) => SetAdapter(adapter);
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
        public virtual Java.IO.File ExternalCacheDir => AppDir("external-cache");

        public virtual Java.IO.File GetExternalFilesDir(string type) => AppDir(type == null ? "external-files" : System.IO.Path.Combine("external-files", type));
    }
}

namespace Java.Lang
{
    public partial class Object
    {
        public static explicit operator float(Object value) => value is Float number ? number.Value : throw new ClassCastException(value?.GetType().Name + " cannot be cast to java.lang.Float");
    }
}

namespace Android.Widget
{
    public partial class ProgressBar
    {
        // The drawable shown while the progress is indeterminate.
        public Android.Graphics.Drawables.Drawable IndeterminateDrawable { get; set; }
    }
}

namespace Android.Graphics
{
    public partial class Canvas
    {
        // Fills the canvas with one opaque colour; the host draws nothing.
        public void DrawRGB(int r, int g, int b)
        {
        }
    }
}
