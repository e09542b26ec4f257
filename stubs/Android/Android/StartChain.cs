// Stand-in for the Android host API: members that the app's window, popup, notification and radial menu views
// call (the views the main activity shows): circle paths and clipping, java.lang.Math, toasts, HTML text,
// inset drawables, window manager and display metrics, relative animation, thread join/sleep.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Graphics
{
    public partial class Path
    {
        public enum Direction
        {
            Cw,
            Ccw
        }

        // The circle as a closed polygon of CurvePieces sides, starting at its rightmost point.
        public void AddCircle(float x, float y, float radius, Direction dir)
        {
            var sign = dir == Direction.Cw ? 1 : -1;
            for (int i = 0; i <= CurvePieces; i++)
            {
                var angle = sign * 2 * System.Math.PI * i / CurvePieces;
                var point = new PointF(x + radius * (float)System.Math.Cos(angle), y + radius * (float)System.Math.Sin(angle));
                if (i == 0)
                {
                    MoveTo(point.X, point.Y);
                }
                else
                {
                    LineTo(point.X, point.Y);
                }
            }
        }
    }

    public partial class Canvas
    {
        // Clipping limits what is drawn afterwards; the host draws nothing, so the clip is never empty.
        public bool ClipPath(Path path) => true;
    }

    public partial class Paint
    {
        public Typeface Typeface { get; private set; }

        public Typeface SetTypeface(Typeface typeface)
        {
            Typeface = typeface;
            return typeface;
        }
    }
}

namespace Android.Graphics.Drawables
{
    // A drawable drawn inside its bounds less the given insets.
    [Register("android/graphics/drawable/InsetDrawable", DoNotGenerateAcw = true)]
    public class InsetDrawable : Drawable
    {
        public InsetDrawable(Drawable drawable, int insetLeft, int insetTop, int insetRight, int insetBottom)
        {
            Drawable = drawable;
            InsetLeft = insetLeft;
            InsetTop = insetTop;
            InsetRight = insetRight;
            InsetBottom = insetBottom;
        }

        public Drawable Drawable { get; }

        public int InsetLeft { get; }

        public int InsetTop { get; }

        public int InsetRight { get; }

        public int InsetBottom { get; }

        public override int IntrinsicWidth => Drawable?.IntrinsicWidth is int width && width >= 0 ? width + InsetLeft + InsetRight : -1;

        public override int IntrinsicHeight => Drawable?.IntrinsicHeight is int height && height >= 0 ? height + InsetTop + InsetBottom : -1;
    }
}

namespace Java.Lang
{
    // java.lang.Math: angles in radians, as the JVM computes them.
    public static partial class Math
    {
        public static double Cos(double a) => System.Math.Cos(a);

        public static double Sin(double a) => System.Math.Sin(a);

        public static double ToRadians(double angdeg) => angdeg / 180.0 * System.Math.PI;
    }
}

namespace Android.Text
{
    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
        ModeCompact = 63
    }

    // HTML turned into the text it shows: line and paragraph breaks kept, tags dropped, entities decoded.
    public static class Html
    {
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            var text = source ?? string.Empty;
            var paragraphBreak = flags == FromHtmlOptions.ModeLegacy ? "\n\n" : "\n";
            text = Regex.Replace(text, @"\s+", " ");
            text = Regex.Replace(text, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</(p|div|h[1-6]|li)\s*>", paragraphBreak, RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", string.Empty);
            return new SpannableString(WebUtility.HtmlDecode(text).Trim());
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    // A short message over the app; the host writes it out as the text the screen shows.
    [Register("android/widget/Toast", DoNotGenerateAcw = true)]
    public class Toast : Java.Lang.Object
    {
        readonly string _text;

        Toast(string text)
        {
            _text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show()
        {
            Console.WriteLine("[toast] " + _text);
        }
    }

    public partial class TextView
    {
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : this(context, attrs, defStyleAttr)
        {
        }

        // An exact width in pixels, whatever the text needs.
        public void SetWidth(int pixels)
        {
            var layoutParams = LayoutParameters ?? new ViewGroup.LayoutParams(pixels, ViewGroup.LayoutParams.WrapContent);
            layoutParams.Width = pixels;
            LayoutParameters = layoutParams;
        }
    }
}

namespace Android.Views
{
    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    // The screen the app shows on: its size is the app's display metrics; no part of it is kept by system bars.
    [Register("android/view/Display", DoNotGenerateAcw = true)]
    public partial class Display : Java.Lang.Object
    {
        readonly Context _context;

        internal Display(Context context)
        {
            _context = context;
        }

        public void GetMetrics(DisplayMetrics outMetrics) => CopyMetrics(outMetrics);

        public void GetRealMetrics(DisplayMetrics outMetrics) => CopyMetrics(outMetrics);

        void CopyMetrics(DisplayMetrics outMetrics)
        {
            var metrics = _context.Resources.DisplayMetrics;
            outMetrics.Density = metrics.Density;
            outMetrics.ScaledDensity = metrics.ScaledDensity;
            outMetrics.DensityDpi = metrics.DensityDpi;
            outMetrics.Xdpi = metrics.Xdpi;
            outMetrics.Ydpi = metrics.Ydpi;
            outMetrics.WidthPixels = metrics.WidthPixels;
            outMetrics.HeightPixels = metrics.HeightPixels;
        }
    }

    internal sealed class HostWindowManager : Java.Lang.Object, IWindowManager
    {
        public HostWindowManager(Context context)
        {
            DefaultDisplay = new Display(context);
        }

        public Display DefaultDisplay { get; }
    }

    public partial class View
    {
        public View FindViewById(int id) => FindViewById<View>(id);

        // The part of the window not covered by system bars: on the host, the whole window.
        public void GetWindowVisibleDisplayFrame(Android.Graphics.Rect outRect)
        {
            var root = RootView;
            outRect.Set(0, 0, root.Width, root.Height);
        }
    }

    public abstract partial class ViewGroup
    {
        public bool ClipToPadding { get; private set; } = true;

        public void SetClipToPadding(bool clipToPadding)
        {
            ClipToPadding = clipToPadding;
        }
    }

    public partial class ViewPropertyAnimator
    {
        public ViewPropertyAnimator YBy(float value)
        {
            _view.SetY(_view.GetY() + value);
            return Schedule();
        }
    }
}

namespace Android.App
{
    public partial class Activity
    {
        IWindowManager _windowManager;

        public virtual IWindowManager WindowManager => _windowManager ?? (_windowManager = new HostWindowManager(this));

        // The host shows one app in one window, never beside another.
        public bool IsInMultiWindowMode => false;
    }
}

namespace Android.Webkit
{
    // The extension of a MIME type, from a table of common types; null if the type is unknown.
    [Register("android/webkit/MimeTypeMap", DoNotGenerateAcw = true)]
    public class MimeTypeMap : Java.Lang.Object
    {
        static readonly Dictionary<string, string> Extensions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "text/plain", "txt" }, { "text/html", "html" }, { "text/csv", "csv" }, { "text/vcard", "vcf" },
            { "text/x-vcard", "vcf" }, { "text/calendar", "ics" }, { "image/jpeg", "jpg" }, { "image/png", "png" },
            { "image/gif", "gif" }, { "image/bmp", "bmp" }, { "image/webp", "webp" }, { "application/pdf", "pdf" },
            { "application/zip", "zip" }, { "application/xml", "xml" }, { "application/json", "json" },
            { "application/msword", "doc" }, { "application/vnd.ms-excel", "xls" }, { "application/vnd.ms-powerpoint", "ppt" },
            { "application/vnd.openxmlformats-officedocument.wordprocessingml.document", "docx" },
            { "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "xlsx" },
            { "application/vnd.openxmlformats-officedocument.presentationml.presentation", "pptx" },
            { "audio/mpeg", "mp3" }, { "video/mp4", "mp4" }, { "message/rfc822", "eml" },
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public string GetExtensionFromMimeType(string mimeType) => mimeType != null && Extensions.TryGetValue(mimeType, out var extension) ? extension : null;
    }
}

namespace AndroidX.AppCompat.Widget
{
    [Register("androidx/appcompat/widget/AppCompatButton", DoNotGenerateAcw = true)]
    public class AppCompatButton : Android.Widget.Button
    {
        public AppCompatButton(Context context)
            : base(context)
        {
        }

        public AppCompatButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }
}

namespace Android.Content
{
    // Items handed over with an intent, as a pick result that carries several URIs.
    [Register("android/content/ClipData", DoNotGenerateAcw = true)]
    public class ClipData : Java.Lang.Object
    {
        readonly List<Item> _items = new List<Item>();

        public ClipData(string label, string[] mimeTypes, Item item)
        {
            _items.Add(item);
        }

        public int ItemCount => _items.Count;

        public Item GetItemAt(int index) => _items[index];

        public class Item : Java.Lang.Object
        {
            public Item(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            public Android.Net.Uri Uri { get; }
        }
    }

    public partial class Intent
    {
        public ClipData ClipData { get; set; }
    }
}
