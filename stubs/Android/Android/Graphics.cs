// Stand-in for the Android host API: android.graphics (Color, PointF, Rect, RectF, Paint, Canvas, Bitmap, Drawable, ColorDrawable) and TextPaint; nothing is rasterised on the host.
using System;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Graphics
{
    // A colour as its four 8-bit channels, packed as ARGB like an Android color int.
    public struct Color
    {
        int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public Color(int r, int g, int b)
            : this(r, g, b, 255)
        {
        }

        public Color(int r, int g, int b, int a)
        {
            _argb = ((a & 0xFF) << 24) | ((r & 0xFF) << 16) | ((g & 0xFF) << 8) | (b & 0xFF);
        }

        public byte A
        {
            get => (byte)((_argb >> 24) & 0xFF);
            set => _argb = (_argb & 0x00FFFFFF) | (value << 24);
        }

        public byte R => (byte)((_argb >> 16) & 0xFF);

        public byte G => (byte)((_argb >> 8) & 0xFF);

        public byte B => (byte)(_argb & 0xFF);

        public static Color Transparent => new Color(0);

        public static implicit operator int(Color color) => color._argb;

        public static Color Black => new Color(0, 0, 0);

        public static Color White => new Color(255, 255, 255);

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);

        public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue);

        // Reads "#RRGGBB" or "#AARRGGBB".
        public static Color ParseColor(string colorString)
        {
            // Colour names throw here, while Android's ParseColor also accepts names such as "red"
            // and "gray".
            if (colorString == null || colorString.Length < 7 || colorString[0] != '#' || (colorString.Length != 7 && colorString.Length != 9))
            {
                throw new ArgumentException("Unknown color", nameof(colorString));
            }
            long value = Convert.ToInt64(colorString.Substring(1), 16);
            if (colorString.Length == 7)
            {
                value |= 0xFF000000;
            }
            return new Color(unchecked((int)value));
        }

        public int ToArgb() => _argb;

        public override bool Equals(object obj) => obj is Color other && other._argb == _argb;

        public override int GetHashCode() => _argb;

        public static bool operator ==(Color left, Color right) => left._argb == right._argb;

        public static bool operator !=(Color left, Color right) => left._argb != right._argb;
    }

    [Register("android/graphics/PointF", DoNotGenerateAcw = true)]
    public class PointF : Java.Lang.Object
    {
        public PointF()
        {
        }

        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        protected PointF(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public float X { get; set; }

        public float Y { get; set; }
    }
}

namespace Android.Graphics.Drawables
{
    [Register("android/graphics/drawable/Drawable", DoNotGenerateAcw = true)]
    public abstract partial class Drawable : Java.Lang.Object
    {
        protected Drawable()
        {
        }

        protected Drawable(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        ColorStateList _tint;
        Rect _bounds = new Rect();

        // Where the drawable is drawn; a host view sets it before drawing.
        public Rect Bounds
        {
            get { return _bounds; }
            // The given Rect itself is kept, so later changes to it move the bounds, and null
            // becomes an empty Rect; Android's SetBounds copies the four values into its own Rect.
            set { _bounds = value ?? new Rect(); }
        }

        // The size the drawable would like: none by default (-1), at least nothing (0).
        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        public virtual int MinimumWidth => 0;

        public virtual int MinimumHeight => 0;

        // The drawable's level (0..10000), as progress drawables read it.
        public int Level { get; private set; }

        /// <summary>
        /// Returns true whenever the level changes; Android's Drawable returns what OnLevelChange
        /// returns, which is false unless a subclass overrides it.
        /// </summary>
        public bool SetLevel(int level)
        {
            bool changed = Level != level;
            Level = level;
            return changed;
        }

        // The translucency of the drawable: a Format value.
        public virtual int Opacity => (int)Format.Translucent;

        /// <summary>
        /// Draw, SetAlpha and SetColorFilter are abstract on Android, so its subclasses must
        /// implement them; here they do nothing and may be left as they are.
        /// </summary>
        public virtual void Draw(Canvas canvas)
        {
        }

        public virtual void SetAlpha(int alpha)
        {
        }

        public virtual void SetColorFilter(ColorFilter colorFilter)
        {
        }

        // Asks the host view to draw again; no screen draws here.
        public void InvalidateSelf()
        {
        }

        // A drawable whose state is its own from now on; the stand-in shares no state, so it is this one.
        public virtual Drawable Mutate() => this;

        public virtual void SetTint(int tintColor)
        {
            _tint = ColorStateList.ValueOf(new Color(tintColor));
        }
    }

    [Register("android/graphics/drawable/ColorDrawable", DoNotGenerateAcw = true)]
    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }
}

namespace Android.Graphics
{
    // A drawing surface of a given size with its save stack of translations; with no screen behind it, what is drawn is not kept
    // but the texts (the host shows them).
    [Register("android/graphics/Canvas", DoNotGenerateAcw = true)]
    public partial class Canvas : Java.Lang.Object
    {
        readonly System.Collections.Generic.Stack<PointF> _saved = new System.Collections.Generic.Stack<PointF>();
        float _dx;
        float _dy;

        public Canvas()
        {
        }

        public Canvas(Bitmap bitmap)
        {
            Width = bitmap.Width;
            Height = bitmap.Height;
            _target = bitmap;
        }

        public virtual int Width { get; protected set; }

        public virtual int Height { get; protected set; }

        /// <summary>
        /// Only the translation is pushed, so a save here keeps no clip or other matrix state the
        /// way Android's Canvas does.
        /// </summary>
        public int Save()
        {
            _saved.Push(new PointF(_dx, _dy));
            return _saved.Count;
        }

        public void Restore()
        {
            if (_saved.Count == 0)
            {
                throw new Java.Lang.IllegalStateException("Underflow in restore - more restores than saves");
            }
            var saved = _saved.Pop();
            _dx = saved.X;
            _dy = saved.Y;
        }

        /// <summary>
        /// A count below 1 pops every save here, where Android's Canvas throws.
        /// </summary>
        public void RestoreToCount(int saveCount)
        {
            while (_saved.Count >= saveCount && _saved.Count > 0)
            {
                Restore();
            }
        }

        public void Translate(float dx, float dy)
        {
            _dx += dx;
            _dy += dy;
        }

        public void DrawRect(Rect r, Paint paint)
        {
        }

        public void DrawRect(RectF rect, Paint paint)
        {
        }

        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
        }

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
        }

        public void DrawCircle(float cx, float cy, float radius, Paint paint)
        {
        }

        public void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint)
        {
        }

        public System.Collections.Generic.List<string> Texts { get; } = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Position and paint are not kept, only the string, in draw order.
        /// </summary>
        public void DrawText(string text, float x, float y, Paint paint)
        {
            Texts.Add(text);
        }
    }

    [Register("android/graphics/Rect", DoNotGenerateAcw = true)]
    public sealed class Rect : Java.Lang.Object
    {
        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Set(left, top, right, bottom);
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public void Offset(int dx, int dy)
        {
            Left += dx;
            Right += dx;
            Top += dy;
            Bottom += dy;
        }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;

        public int CenterX() => (Left + Right) >> 1;

        public int CenterY() => (Top + Bottom) >> 1;

        public bool Contains(int x, int y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public void SetEmpty() => Set(0, 0, 0, 0);

        public bool IsEmpty => Left >= Right || Top >= Bottom;
    }

    [Register("android/graphics/RectF", DoNotGenerateAcw = true)]
    public partial class RectF : Java.Lang.Object
    {
        public RectF()
        {
        }

        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public RectF(Rect r)
            : this(r.Left, r.Top, r.Right, r.Bottom)
        {
        }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }

        public void Set(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Width() => Right - Left;

        public float Height() => Bottom - Top;

        public float CenterX() => (Left + Right) * 0.5f;

        public float CenterY() => (Top + Bottom) * 0.5f;
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        FilterBitmap = 2,
        Dither = 4,
        UnderlineText = 8,
        StrikeThruText = 16,
    }

    // How to draw: colour, style, stroke and text settings.
    [Register("android/graphics/Paint", DoNotGenerateAcw = true)]
    public partial class Paint : Java.Lang.Object
    {
        public Paint()
        {
        }

        public Paint(PaintFlags flags)
        {
            Flags = flags;
        }

        public PaintFlags Flags { get; set; }

        public Color Color { get; set; } = Color.Black;

        public int Alpha
        {
            get { return Color.A; }
            set { Color = new Color(Color.R, Color.G, Color.B, value); }
        }

        public float StrokeWidth { get; set; }

        public float TextSize { get; set; } = 12f;

        public Align TextAlign { get; set; } = Align.Left;

        public bool AntiAlias
        {
            get { return (Flags & PaintFlags.AntiAlias) != 0; }
            set { Flags = value ? Flags | PaintFlags.AntiAlias : Flags & ~PaintFlags.AntiAlias; }
        }

        public bool StrikeThruText
        {
            get { return (Flags & PaintFlags.StrikeThruText) != 0; }
            set { Flags = value ? Flags | PaintFlags.StrikeThruText : Flags & ~PaintFlags.StrikeThruText; }
        }

        public Style CurrentStyle { get; private set; } = Style.Fill;

        public void SetStyle(Style style)
        {
            CurrentStyle = style;
        }

        [Register("android/graphics/Paint$Style", DoNotGenerateAcw = true)]
        public sealed class Style : Java.Lang.Object
        {
            Style(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public static Style Fill { get; } = new Style("FILL");
            public static Style Stroke { get; } = new Style("STROKE");
            public static Style FillAndStroke { get; } = new Style("FILL_AND_STROKE");
        }

        [Register("android/graphics/Paint$Align", DoNotGenerateAcw = true)]
        public sealed class Align : Java.Lang.Object
        {
            Align(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public static Align Left { get; } = new Align("LEFT");
            public static Align Center { get; } = new Align("CENTER");
            public static Align Right { get; } = new Align("RIGHT");
        }
    }
}

namespace Android.Graphics
{
    // A bitmap of a size and pixel format, with its ARGB pixels (made when first used; Added/BitmapPixels.cs).
    [Register("android/graphics/Bitmap", DoNotGenerateAcw = true)]
    public sealed partial class Bitmap : Java.Lang.Object
    {
        Bitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
            {
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            }
            Width = width;
            Height = height;
            BitmapConfig = config;
        }

        public int Width { get; }

        public int Height { get; }

        public Config BitmapConfig { get; }

        bool _recycled;

        int[] _pixels;

        int[] Pixels => _pixels ??= new int[Width * Height];

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(width, height, config);
        }

        // A bitmap of the colours, row by row.
        public static Bitmap CreateBitmap(int[] colors, int width, int height, Config config)
        {
            var bitmap = new Bitmap(width, height, config);
            // Copies only as many colours as both arrays hold, leaving the rest transparent;
            // Android throws when colors has fewer than width times height entries.
            Array.Copy(colors, bitmap.Pixels, Math.Min(colors.Length, bitmap.Pixels.Length));
            return bitmap;
        }

        // Copies the colours of the area (x, y, width, height) into pixels, rows stride apart from offset.
        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            // Rows are not checked against the bitmap: an area reaching past the right edge reads
            // on into the next row instead of throwing as Android's GetPixels does.
            for (int row = 0; row < height; row++)
            {
                Array.Copy(Pixels, (y + row) * Width + x, pixels, offset + row * stride, width);
            }
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            var scaled = new Bitmap(dstWidth, dstHeight, src.BitmapConfig);
            if (src._pixels != null)
            {
                Resample(src.Pixels, src.Width, src.Height, scaled.Pixels, dstWidth, dstHeight, filter);
            }
            return scaled;
        }

        public void Recycle()
        {
            _recycled = true;
        }

        [Register("android/graphics/Bitmap$Config", DoNotGenerateAcw = true)]
        public sealed class Config : Java.Lang.Object
        {
            Config(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public static Config Alpha8 { get; } = new Config("ALPHA_8");
            public static Config Rgb565 { get; } = new Config("RGB_565");
            public static Config Argb8888 { get; } = new Config("ARGB_8888");
            public static Config Argb4444 { get; } = new Config("ARGB_4444");
        }
    }
}

namespace Android.Text
{
    [Register("android/text/TextPaint", DoNotGenerateAcw = true)]
    public partial class TextPaint : Android.Graphics.Paint
    {
        public TextPaint()
        {
        }

        public TextPaint(Android.Graphics.PaintFlags flags)
            : base(flags)
        {
        }
    }
}
