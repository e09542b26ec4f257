// Stand-in for the Android host API: android.text.Layout and StaticLayout (text broken into lines for a width, with
// each line's character range, width and vertical metrics, and the ellipsis of the last line), the copying Paint and
// TextPaint constructors, and the Canvas members that draw laid-out text and shapes. Widths come from Paint.MeasureText
// (the host has no fonts: a character is half the text size wide); a line rises the text size above its baseline and
// falls a quarter of it below. What the host canvas draws is not kept.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Text
{
    [Register("android/text/Layout", DoNotGenerateAcw = true)]
    public abstract class Layout : Java.Lang.Object
    {
        protected struct Line
        {
            public int Start;
            public int VisibleEnd;
            public int Top;
            public int Descent;
            public float Width;
            public int EllipsisStart;
            public int EllipsisCount;
        }

        protected readonly List<Line> Lines = new List<Line>();

        protected Layout(Java.Lang.ICharSequence text, TextPaint paint, int width)
        {
            TextFormatted = text;
            Paint = paint;
            Width = width;
        }

        public Java.Lang.ICharSequence TextFormatted { get; }

        public TextPaint Paint { get; }

        public int Width { get; }

        public int LineCount => Lines.Count;

        // The bottom of the last line.
        public int Height { get; protected set; }

        // The top of a line; the top of the line after the last is the layout's height.
        public int GetLineTop(int line) => line >= Lines.Count ? Height : Lines[line].Top;

        public int GetLineBottom(int line) => GetLineTop(line + 1);

        public int GetLineDescent(int line) => Lines[line].Descent;

        public int GetLineBaseline(int line) => GetLineBottom(line) - Lines[line].Descent;

        public int GetLineStart(int line) => line >= Lines.Count ? TextFormatted.Length() : Lines[line].Start;

        // The end of the line's text without its trailing blanks and line break.
        public int GetLineVisibleEnd(int line) => Lines[line].VisibleEnd;

        public float GetLineWidth(int line) => Lines[line].Width;

        // Characters of the line left out for the ellipsis, counted from GetEllipsisStart (an offset within the line).
        public int GetEllipsisCount(int line) => Lines[line].EllipsisCount;

        public int GetEllipsisStart(int line) => Lines[line].EllipsisStart;

        [Register("android/text/Layout$Alignment", DoNotGenerateAcw = true)]
        public sealed class Alignment : Java.Lang.Object
        {
            Alignment(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public static Alignment AlignNormal { get; } = new Alignment("ALIGN_NORMAL");
            public static Alignment AlignOpposite { get; } = new Alignment("ALIGN_OPPOSITE");
            public static Alignment AlignCenter { get; } = new Alignment("ALIGN_CENTER");
        }
    }

    // Text broken into lines no wider than the width: at line breaks, else after the last blank that fits, else (a word
    // wider than the width) after the last character that fits. With TruncateAt.End the last line, where it is wider
    // than the ellipsized width, is marked to end in an ellipsis.
    [Register("android/text/StaticLayout", DoNotGenerateAcw = true)]
    public class StaticLayout : Layout
    {
        public StaticLayout(string source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
            : this(new Java.Lang.String(source ?? string.Empty), 0, (source ?? string.Empty).Length, paint, width, align, spacingmult, spacingadd, includepad, null, 0)
        {
        }

        public StaticLayout(Java.Lang.ICharSequence source, int bufstart, int bufend, TextPaint paint, int outerwidth, Alignment align,
            float spacingmult, float spacingadd, bool includepad, TextUtils.TruncateAt? ellipsize, int ellipsizedWidth)
            : base(source, paint, outerwidth)
        {
            var text = source.ToString();
            var ascent = (int)Math.Ceiling(paint.TextSize);
            var descent = (int)Math.Ceiling(paint.TextSize / 4f);
            var lineHeight = (int)Math.Round((ascent + descent) * spacingmult + spacingadd);
            var top = 0;
            var start = bufstart;
            do
            {
                var end = FindLineEnd(text, start, bufend, paint, outerwidth);
                var visibleEnd = end;
                while (visibleEnd > start && (char.IsWhiteSpace(text[visibleEnd - 1])))
                {
                    visibleEnd--;
                }
                Lines.Add(new Line
                {
                    Start = start,
                    VisibleEnd = visibleEnd,
                    Top = top,
                    Descent = descent,
                    Width = paint.MeasureText(text, start, visibleEnd),
                });
                top += lineHeight;
                start = end;
            }
            while (start < bufend);
            Height = top;

            if (ellipsize == TextUtils.TruncateAt.End)
            {
                var last = Lines[Lines.Count - 1];
                if (last.Width > ellipsizedWidth)
                {
                    var avail = ellipsizedWidth - paint.MeasureText("\u2026");
                    var fit = 0;
                    while (last.Start + fit < last.VisibleEnd && paint.MeasureText(text, last.Start, last.Start + fit + 1) <= avail)
                    {
                        fit++;
                    }
                    last.EllipsisStart = fit;
                    last.EllipsisCount = last.VisibleEnd - last.Start - fit;
                    Lines[Lines.Count - 1] = last;
                }
            }
        }

        // The index after the line that starts at start: after its line break, or where the next character would pass the width.
        static int FindLineEnd(string text, int start, int end, TextPaint paint, int width)
        {
            var lastBreak = -1;
            for (var i = start; i < end; i++)
            {
                if (text[i] == '\n')
                {
                    return i + 1;
                }
                if (text[i] == ' ')
                {
                    lastBreak = i + 1;
                    continue;
                }
                if (i > start && paint.MeasureText(text, start, i + 1) > width)
                {
                    if (lastBreak > start)
                    {
                        return lastBreak;
                    }
                    return i;
                }
            }
            return end;
        }
    }
}

namespace Android.Graphics
{
    public partial class Paint
    {
        // A paint with the settings of another.
        public Paint(Paint paint)
        {
            Set(paint);
        }

        public bool FilterBitmap
        {
            get { return (Flags & PaintFlags.FilterBitmap) != 0; }
            set { Flags = value ? Flags | PaintFlags.FilterBitmap : Flags & ~PaintFlags.FilterBitmap; }
        }

        public void Set(Paint src)
        {
            Flags = src.Flags;
            Color = src.Color;
            StrokeWidth = src.StrokeWidth;
            TextSize = src.TextSize;
            TextAlign = src.TextAlign;
            CurrentStyle = src.CurrentStyle;
            Typeface = src.Typeface;
            ColorFilter = src.ColorFilter;
            Xfermode = src.Xfermode;
            PathEffect = src.PathEffect;
        }
    }

    public partial class Canvas
    {
        // Draws the characters start to end of the text with their baseline at y; the host draws nothing.
        public void DrawText(Java.Lang.ICharSequence text, int start, int end, float x, float y, Paint paint)
        {
        }

        // Limits later drawing to the rectangle (until Restore); true while the clip is not empty.
        public bool ClipRect(Rect rect) => rect.Width() > 0 && rect.Height() > 0;

        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint)
        {
        }

        public void DrawPath(Path path, Paint paint)
        {
        }

        // Draws the source area of the bitmap scaled into the destination; the host draws nothing.
        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
        }
    }
}

namespace Android.Text
{
    public partial class TextPaint
    {
        public TextPaint(Android.Graphics.Paint paint)
            : base(paint)
        {
        }
    }
}
