/*
 * Converts a RichText tree into a SpannableStringBuilder and shows it as formatted text each time
 * the RichText property is set. Structure nodes become horizontal rules or paragraphs separated by
 * newlines. Content nodes inside a paragraph become line breaks or styled text runs, and links are
 * also coloured and made clickable. A tap on a link runs LinkTapCommand with the link node, and
 * the LinkMovementMethod set at construction lets the clickable spans react to touches. One flag,
 * whether the previous structure node was a paragraph, carries between nodes and decides the extra
 * spacing between paragraphs.
 */
using System;
using System.Windows.Input;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using AndroidX.AppCompat.Widget;
using JetBrains.Annotations;
using Java.Lang;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Text.RichTexts;
using DorvaLin.Core.Framework.Common.Text.RichTexts.Content;
using DorvaLin.Core.Framework.Common.Text.RichTexts.Structure;

namespace DorvaLin.Android.Core.Views.Custom
{
    [Register("dorvaLin.android.core.views.custom.RichTextView")]
    public class RichTextView : AppCompatTextView
    {
        #region Instance Fields

        /// <summary>
        /// Reset at the start of each conversion and set only after a paragraph; a horizontal rule
        /// clears it, so a paragraph that follows a rule gets no spacer line.
        /// </summary>
        private bool _previousNodeWasParagraph;
        private RichText _richText;

        #endregion

        #region Properties

        public RichText RichText
        {
            get => _richText;
            set
            {
                _richText = value;
                OnRichTextChanged(value);
            }
        }

        /// <summary>
        /// Read when a link is tapped, not when the span is built, so it can be assigned before or
        /// after RichText.
        /// </summary>
        public ICommand LinkTapCommand { get; set; }

        #endregion

        #region Constructors

        public RichTextView([NotNull] Context context) : base(context)
        {
            Setup();
        }

        public RichTextView([NotNull] Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Setup();
        }

        #endregion

        #region Members

        private void Setup()
        {
            MovementMethod = new LinkMovementMethod();
        }

        private void OnRichTextChanged(RichText value)
        {
            // A null RichText yields an empty builder, which clears the shown text.
            TextFormatted = ConvertToCharSequence(value);
        }

        private ICharSequence ConvertToCharSequence(RichText text)
        {
            var builder = new SpannableStringBuilder();
            _previousNodeWasParagraph = false;

            if (text == null)
                return builder;

            foreach (var structureNode in text.Nodes)
                ConvertStructureNode(builder, structureNode);

            return builder;
        }

        private void ConvertStructureNode(SpannableStringBuilder builder, RichTextStructureNode structureNode)
        {
            if (structureNode is RichTextHorizontalRule)
            {
                _previousNodeWasParagraph = false;
                if (builder.Length() > 0)
                    builder.Append("\n");

                // The rule is a single space whose replacement span reports zero width and draws a
                // line across the canvas.
                builder.Append(" ", new HorizontalRuleSpan(Context), SpanTypes.ExclusiveExclusive);
                return;
            }

            // Structure nodes that are neither rules nor paragraphs add nothing to the output.
            var paragraph = structureNode as RichTextParagraph;
            if (paragraph != null)
            {
                // A paragraph that follows earlier output starts on a new line. Two paragraphs in
                // a row also get a spacer line sized at 10 dp.
                if (builder.Length() > 0)
                    builder.Append("\n");

                if (_previousNodeWasParagraph)
                {
                    // Add an smaller empty line.
                    builder.Append(" \n", new AbsoluteSizeSpan(10, true), SpanTypes.ExclusiveExclusive);
                }

                foreach (var contentNode in paragraph.Content)
                    ConvertContentNode(builder, contentNode);

                _previousNodeWasParagraph = true;
            }
        }

        private void ConvertContentNode(SpannableStringBuilder builder, RichTextContentNode contentNode)
        {
            if (contentNode is RichTextLineBreak)
            {
                builder.Append("\n");
                return;
            }

            var text = contentNode as RichTextText;
            if (text != null)
            {
                var start = builder.Length();
                builder.Append(text.Value);
                var end = builder.Length();

                // The style span is applied to each text run, including runs with Normal style.
                builder.SetSpan(new StyleSpan(GetStyle(text.Style)), start, end, SpanTypes.ExclusiveExclusive);

                if (text.Style.HasFlag(RichTextTextStyle.Monospace))
                    builder.SetSpan(CreateMonospaceSpan(), start, end, SpanTypes.ExclusiveExclusive);

                // When the text node is also a RichTextLink, it keeps the style and monospace
                // spans above and gets the link colour and click span on top.
                var link = contentNode as RichTextLink;
                if (link != null)
                {
                    builder.SetSpan(new ForegroundColorSpan(Colors.RichTextLinkColor.ToAndroidColor()), start, end, SpanTypes.ExclusiveExclusive);
                    builder.SetSpan(new LinkSpan(() => LinkTapCommand?.Execute(link)), start, end, SpanTypes.ExclusiveExclusive);
                }
            }
        }

        private static TypefaceSpan CreateMonospaceSpan()
        {
            var monospaceTypeface = Typeface.Monospace;
            // The TypefaceSpan constructor that takes a Typeface exists only from API 28; older
            // versions fall back to the font family name.
            if (monospaceTypeface != null && OperatingSystem.IsAndroidVersionAtLeast(28))
                return new TypefaceSpan(monospaceTypeface);
            
            return new TypefaceSpan("monospace");
        }

        /// <summary>
        /// Only an exact Italic or Bold value maps to a single style; a value carrying both the
        /// Bold and Italic flags becomes BoldItalic.
        /// </summary>
        private static TypefaceStyle GetStyle(RichTextTextStyle style)
        {
            if (style == RichTextTextStyle.Italic)
                return TypefaceStyle.Italic;
            if (style == RichTextTextStyle.Bold)
                return TypefaceStyle.Bold;
            if (style.HasFlag(RichTextTextStyle.Bold | RichTextTextStyle.Italic))
                return TypefaceStyle.BoldItalic;
            return TypefaceStyle.Normal;
        }

        #endregion

        #region Nested Types 

        private class HorizontalRuleSpan : ReplacementSpan, ILineHeightSpan, IWrapTogetherSpan
        {
            private readonly Context _context;

            public HorizontalRuleSpan(Context context)
            {
                _context = context;
            }

            /// <summary>
            /// Zero width keeps the space from taking horizontal room; Draw paints the line over
            /// the full canvas width instead.
            /// </summary>
            public override int GetSize(Paint paint, ICharSequence text, int start, int end, Paint.FontMetricsInt fm)
            {
                return 0;
            }

            public override void Draw(Canvas canvas, ICharSequence text, int start, int end, float x, int top, int y, int bottom, Paint paint)
            {
                paint.Color = Colors.RichTextHorizontalRuleColor.ToAndroidColor();
                paint.StrokeWidth = _context.ConvertPointsToPixels(1);
                // Centres the stroke vertically in the line box that ChooseHeight enlarged.
                var yCenter = top + (bottom - top) / 2;
                canvas.DrawLine(0, yCenter, canvas.Width, yCenter, paint);
            }

            public void ChooseHeight(ICharSequence text, int start, int end, int spanstartv, int lineHeight, Paint.FontMetricsInt fm)
            {
                // Scales descent and ascent so the line becomes 20 points tall while keeping their
                // ratio. With ascent -15, descent 5 and a 40-pixel target, the factor is 2, which
                // gives descent 10 and ascent -30. The guard below avoids dividing by zero.
                var currentHeight = (fm.Descent - fm.Ascent);
                if (currentHeight <= 0)
                    return;

                var desiredHeight = _context.ConvertPointsToPixels(20);
                var factor = (double)desiredHeight / currentHeight;
                fm.Descent = (int)System.Math.Round(fm.Descent * factor);
                fm.Ascent = fm.Descent - desiredHeight;
            }
        }
        
        private class LinkSpan : ClickableSpan
        {
            private readonly Action _action;
            
            public LinkSpan(Action action)
            {
                _action = action;
            }

            public override void OnClick(global::Android.Views.View widget)
            {
                _action?.Invoke();
            }
        }
        
        #endregion
    }
}
