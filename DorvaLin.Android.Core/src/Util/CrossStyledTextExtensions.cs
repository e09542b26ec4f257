/*
 * Turns cross-platform styled text into an Android spannable. Each segment is converted to its own
 * spannable carrying color, font style and size spans, and the segments are appended in order.
 */
using Android.Text;
using Android.Text.Style;
using Java.Lang;
using DorvaLin.Core.Framework.Common.Drawing;

namespace DorvaLin.Android.Core.Util
{
    public static class CrossStyledTextExtensions
    {
        public static ICharSequence ToNativeStyledText(this CrossStyledText text)
        {
            // Null text or a null segment list gives an empty spannable instead of throwing.
            if (text?.Segments == null)
            {
                return new SpannableString(string.Empty);
            }

            var builder = new SpannableStringBuilder();
            foreach (var styledTextSegment in text.Segments)
            {
                builder.Append(styledTextSegment.ToNativeStyledTextSegment());
            }

            return builder;
        }

        public static ICharSequence ToNativeStyledTextSegment(this CrossStyledTextSegment segment)
        {
            // Literal backslash-n sequences in the segment text become real line breaks before the
            // span length is measured.
            var ss = new SpannableString(segment.Text.Replace("\\n", "\n"));
            var length = ss.Length();

            ss.SetSpan(new ForegroundColorSpan(segment.Color.ToAndroidColor()), 0, length, SpanTypes.ExclusiveExclusive);
            ss.SetSpan(new StyleSpan(segment.Font.Style.ToNativeFontStyle()), 0, length, SpanTypes.ExclusiveExclusive);
            // The true flag makes the size dp, and the cast drops fractions, so 14.7 becomes 14.
            // Exclusive spans keep each style from spreading onto the next appended segment.
            ss.SetSpan(new AbsoluteSizeSpan((int)segment.Font.Size, true), 0, length, SpanTypes.ExclusiveExclusive);

            return ss;
        }
    }
}
