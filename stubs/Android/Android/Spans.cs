// Stand-in for the Android host API: styled text (android.text SpannableString, SpannableStringBuilder, ISpanned,
// the spans of android.text.style) and android.graphics.Typeface. A spanned text keeps its characters and its spans
// with their ranges; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.Graphics
{
    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3,
    }

    [Register("android/graphics/Typeface", DoNotGenerateAcw = true)]
    public partial class Typeface : Java.Lang.Object
    {
        Typeface(string family, TypefaceStyle style)
        {
            Family = family;
            Style = style;
        }

        public string Family { get; }

        public TypefaceStyle Style { get; }

        public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);

        public static Typeface DefaultBold { get; } = new Typeface("sans-serif", TypefaceStyle.Bold);

        public static Typeface Monospace { get; } = new Typeface("monospace", TypefaceStyle.Normal);

        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);
    }
}

namespace Android.Graphics
{
    public partial class Paint
    {
        // A line's vertical measures in pixels, relative to the baseline.
        [Register("android/graphics/Paint$FontMetricsInt", DoNotGenerateAcw = true)]
        public class FontMetricsInt : Java.Lang.Object
        {
            public int Top { get; set; }

            public int Ascent { get; set; }

            public int Descent { get; set; }

            public int Bottom { get; set; }

            public int Leading { get; set; }
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum SpanTypes
    {
        InclusiveExclusive = 17,
        InclusiveInclusive = 18,
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
    }

    [Register("android/text/Spanned", "", "Android.Text.ISpannedInvoker")]
    public interface ISpanned : Java.Lang.ICharSequence
    {
        int GetSpanStart(Java.Lang.Object tag);

        int GetSpanEnd(Java.Lang.Object tag);
    }

    [Register("android/text/Spannable", "", "Android.Text.ISpannableInvoker")]
    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);

        void RemoveSpan(Java.Lang.Object what);
    }

    // Characters with spans over ranges of them.
    public abstract partial class SpannedText : Java.Lang.Object, ISpannable
    {
        protected readonly System.Text.StringBuilder Chars;
        protected readonly List<(Java.Lang.Object Span, int Start, int End, SpanTypes Flags)> Spans = new List<(Java.Lang.Object, int, int, SpanTypes)>();

        protected SpannedText(string text)
        {
            Chars = new System.Text.StringBuilder(text ?? string.Empty);
        }

        public int Length() => Chars.Length;

        public char CharAt(int index) => Chars[index];

        /// <summary>
        /// This gives only the plain characters, whereas on Android a subsequence of spanned text
        /// keeps the spans that fall inside the range.
        /// </summary>
        public Java.Lang.ICharSequence SubSequenceFormatted(int start, int end) => new Java.Lang.String(Chars.ToString(start, end - start));

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > Chars.Length || start > end)
            {
                throw new Java.Lang.IndexOutOfBoundsException($"setSpan ({start} ... {end}) ends beyond length {Chars.Length}");
            }
            RemoveSpan(what);
            Spans.Add((what, start, end, flags));
        }

        public void RemoveSpan(Java.Lang.Object what) => Spans.RemoveAll(s => s.Span == what);

        public int GetSpanStart(Java.Lang.Object tag) => Spans.Where(s => s.Span == tag).Select(s => s.Start).DefaultIfEmpty(-1).First();

        public int GetSpanEnd(Java.Lang.Object tag) => Spans.Where(s => s.Span == tag).Select(s => s.End).DefaultIfEmpty(-1).First();

        // The spans of the type that overlap the range.
        public T[] GetSpans<T>(int start, int end)
        {
            return Spans.Where(s => s.Start < end && s.End > start || s.Start == start).Select(s => s.Span).OfType<T>().ToArray();
        }

        public IEnumerator<char> GetEnumerator() => Chars.ToString().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => Chars.ToString();
    }

    [Register("android/text/SpannableString", DoNotGenerateAcw = true)]
    public class SpannableString : SpannedText
    {
        public SpannableString(string source)
            : base(source)
        {
        }

        /// <summary>
        /// Only the characters are copied, whereas Android's SpannableString also copies the spans
        /// of a spanned source.
        /// </summary>
        public SpannableString(Java.Lang.ICharSequence source)
            : base(source?.ToString())
        {
        }
    }

    [Register("android/text/SpannableStringBuilder", DoNotGenerateAcw = true)]
    public class SpannableStringBuilder : SpannedText, IEditable
    {
        public SpannableStringBuilder()
            : base(string.Empty)
        {
        }

        public SpannableStringBuilder(string text)
            : base(text)
        {
        }

        public SpannableStringBuilder Append(string text)
        {
            // Existing spans keep their ranges whatever their flags, whereas on Android a span
            // whose end is inclusive grows over text that is appended at that end.
            Chars.Append(text);
            return this;
        }

        // The text of another spanned text comes with its spans.
        public SpannableStringBuilder Append(Java.Lang.ICharSequence text)
        {
            int offset = Chars.Length;
            Chars.Append(text?.ToString());
            if (text is SpannedText spanned)
            {
                foreach (var span in spanned.SpanList)
                {
                    Spans.Add((span.Span, span.Start + offset, span.End + offset, span.Flags));
                }
            }
            return this;
        }

        public SpannableStringBuilder Append(string text, Java.Lang.Object what, SpanTypes flags)
        {
            int start = Chars.Length;
            Chars.Append(text);
            SetSpan(what, start, Chars.Length, flags);
            return this;
        }
    }
}

namespace Android.Text
{
    public abstract partial class SpannedText
    {
        internal IEnumerable<(Java.Lang.Object Span, int Start, int End, SpanTypes Flags)> SpanList => Spans;
    }
}

namespace Android.Text.Style
{
    [Register("android/text/style/CharacterStyle", DoNotGenerateAcw = true)]
    public abstract class CharacterStyle : Java.Lang.Object
    {
    }

    [Register("android/text/style/MetricAffectingSpan", DoNotGenerateAcw = true)]
    public abstract class MetricAffectingSpan : CharacterStyle
    {
    }

    [Register("android/text/style/StyleSpan", DoNotGenerateAcw = true)]
    public class StyleSpan : MetricAffectingSpan
    {
        public StyleSpan(Android.Graphics.TypefaceStyle style)
        {
            Style = style;
        }

        public Android.Graphics.TypefaceStyle Style { get; }
    }

    [Register("android/text/style/ForegroundColorSpan", DoNotGenerateAcw = true)]
    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Android.Graphics.Color color)
        {
            ForegroundColor = (int)color;
        }

        public ForegroundColorSpan(int color)
        {
            ForegroundColor = color;
        }

        public int ForegroundColor { get; }
    }

    [Register("android/text/style/AbsoluteSizeSpan", DoNotGenerateAcw = true)]
    public class AbsoluteSizeSpan : MetricAffectingSpan
    {
        public AbsoluteSizeSpan(int size, bool dip)
        {
            Size = size;
            Dip = dip;
        }

        public int Size { get; }

        public bool Dip { get; }
    }

    [Register("android/text/style/TypefaceSpan", DoNotGenerateAcw = true)]
    public class TypefaceSpan : MetricAffectingSpan
    {
        public TypefaceSpan(string family)
        {
            Family = family;
        }

        public TypefaceSpan(Android.Graphics.Typeface typeface)
        {
            Typeface = typeface;
            Family = typeface?.Family;
        }

        public string Family { get; }

        public Android.Graphics.Typeface Typeface { get; }
    }

    [Register("android/text/style/UnderlineSpan", DoNotGenerateAcw = true)]
    public class UnderlineSpan : CharacterStyle
    {
    }

    [Register("android/text/style/StrikethroughSpan", DoNotGenerateAcw = true)]
    public class StrikethroughSpan : CharacterStyle
    {
    }

    // A span that a tap on its text runs.
    [Register("android/text/style/ClickableSpan", DoNotGenerateAcw = true)]
    public abstract class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick(Android.Views.View widget);
    }

    // A span drawn in place of its text.
    [Register("android/text/style/ReplacementSpan", DoNotGenerateAcw = true)]
    public abstract class ReplacementSpan : MetricAffectingSpan
    {
        public abstract int GetSize(Android.Graphics.Paint paint, Java.Lang.ICharSequence text, int start, int end, Android.Graphics.Paint.FontMetricsInt fm);

        public abstract void Draw(Android.Graphics.Canvas canvas, Java.Lang.ICharSequence text, int start, int end, float x, int top, int y, int bottom, Android.Graphics.Paint paint);
    }

    [Register("android/text/style/LineHeightSpan", "", "Android.Text.Style.ILineHeightSpanInvoker")]
    public interface ILineHeightSpan : IJavaObject
    {
        void ChooseHeight(Java.Lang.ICharSequence text, int start, int end, int spanstartv, int lineHeight, Android.Graphics.Paint.FontMetricsInt fm);
    }

    [Register("android/text/style/WrapTogetherSpan", "", "Android.Text.Style.IWrapTogetherSpanInvoker")]
    public interface IWrapTogetherSpan : IJavaObject
    {
    }
}
