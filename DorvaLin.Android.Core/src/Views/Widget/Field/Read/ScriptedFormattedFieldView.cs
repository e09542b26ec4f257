/*
 * Renders a view model's rich-text tree into one spannable string on a TextView. The tree can hold
 * paragraphs, horizontal rules, line breaks, styled text and tappable links. Every assignment to
 * Text rebuilds the whole string. Structure nodes are walked in order, and the
 * _previousNodeWasParagraph field carries state from one node to the next. Link spans call
 * LinkTapCommand through a closure, so the command in effect at tap time is the one that runs.
 */
using System.Windows.Input;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Java.Lang;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Controls.Text;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField.Formatted;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField.Formatted.Content;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField.Formatted.Content.Links;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField.Formatted.Structure;
using DorvaLin.Core.Framework.Widget.View;
using Math = System.Math;
using String = System.String;

namespace DorvaLin.Android.Core.Views.Widget.Field.Read
{
    [WidgetViewFor(typeof(ScriptedFormattedFieldViewModel))]
    public class ScriptedFormattedFieldView : BaseFieldReadView<ScriptedFormattedFieldViewModel>
    {
        private readonly TextView _valueView;

        private RichText _text;
        /// <summary>
        /// Set true after each paragraph and false after each rule. A paragraph that directly
        /// follows another paragraph gets a small spacer line first.
        /// </summary>
        private bool _previousNodeWasParagraph;

        protected override int ValuePresenterLayoutId => Resource.Layout.Widget_Field_Read_Presenter_DisplayValue;
        protected override FieldValueColoring ValueColoring => FieldValueColoring.None;

        public RichText Text
        {
            get => _text;
            set
            {
                // Any assignment, null included, rebuilds the text. Null yields an empty string.
                _text = value;
                OnRichTextChanged();
            }
        }

        public ICommand LinkTapCommand { get; set; }

        public ScriptedFormattedFieldView(Context context)
            : base(context)
        {
            _valueView = FindViewById<TextView>(Resource.Id.fieldWidgetValue);
            // ClickableSpans receive taps only when the TextView has LinkMovementMethod. Without
            // it, LinkSpan.OnClick never fires.
            _valueView.MovementMethod = new LinkMovementMethod();
        }

        protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldReadView, ScriptedFormattedFieldViewModel> set)
        {
            set.Bind(this).For(view => view.Text).To(vm => vm.Text).OneWay();
            set.Bind(this).For(view => view.LinkTapCommand).To(vm => vm.LinkTapCommand).OneWay();
        }

        protected override void ValueAccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldReadView, ScriptedFormattedFieldViewModel> set)
        {
            set.Bind(_valueView).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value").OneWay();
        }

        private void OnRichTextChanged()
        {
            // _valueView is still null if Text is set before the constructor assigns it, and the
            // conversion is then skipped.
            if (_valueView == null)
            {
                return;
            }

            _valueView.TextFormatted = ConvertToSpannableString(Text);
        }

        private ICharSequence ConvertToSpannableString(RichText text)
        {
            SpannableStringBuilder builder = new SpannableStringBuilder();
            if (text == null)
            {
                return builder;
            }

            foreach (RichTextStructureNode structureNode in text.Nodes)
            {
                ConvertStructureNode(builder, structureNode);
            }

            return builder;
        }

        private void ConvertStructureNode(SpannableStringBuilder builder, RichTextStructureNode structureNode)
        {
            // The newline only separates the rule from earlier content, so a rule at the very
            // start adds no blank line.
            if (structureNode is RichTextHorizontalRule)
            {
                _previousNodeWasParagraph = false;
                if (builder.Length() > 0)
                {
                    builder.Append("\n");
                }

                // The single space acts only as a carrier for the span. HorizontalRuleSpan gives
                // it zero width and draws the line over it.
                builder.Append(" ", new HorizontalRuleSpan(Context), SpanTypes.ExclusiveExclusive);
            }
            else if (structureNode is RichTextParagraph paragraph)
            {
                if (builder.Length() > 0)
                {
                    builder.Append("\n");
                }

                if (_previousNodeWasParagraph)
                {
                    // Adds a spacer line in a 10 dip font (the true argument means dip). For
                    // example, paragraphs "A" then "B" produce "A", "\n", " \n" and "B", so a
                    // short gap sits between them.
                    builder.Append(" \n", new AbsoluteSizeSpan(10, true), SpanTypes.ExclusiveExclusive);
                }

                foreach (RichTextContentNode contentNode in paragraph.Content)
                {
                    ConvertContentNode(builder, contentNode);
                }

                _previousNodeWasParagraph = true;
            }
        }

        private void ConvertContentNode(SpannableStringBuilder builder, RichTextContentNode contentNode)
        {
            if (contentNode is RichTextLineBreak)
            {
                builder.Append("\n");
            }
            else if (contentNode is RichTextText text)
            {
                // start and end bracket just this node's text, so the spans below cover only it.
                int start = builder.Length();
                builder.Append(text.Value);
                int end = builder.Length();
                // A StyleSpan is added even when the style maps to Normal.
                builder.SetSpan(new StyleSpan(GetStyle(text.Style)), start, end, SpanTypes.ExclusiveExclusive);

                // HasFlag lets monospace combine with bold or italic.
                if (text.Style.HasFlag(RichTextTextStyle.Monospace))
                {
                    builder.SetSpan(CreateMonospaceSpan(), start, end, SpanTypes.ExclusiveExclusive);
                }

                // A link node gets its text and style above, then the link colour and a LinkSpan
                // that passes the node to LinkTapCommand. The ?. call does nothing while no
                // command is bound.
                if (contentNode is RichTextLink richTextLink)
                {
                    builder.SetSpan(new ForegroundColorSpan(DorvaLin.Core.Base.Resource.Colors.RichTextLinkColor.ToAndroidColor()), start, end, SpanTypes.ExclusiveExclusive);
                    builder.SetSpan(new LinkSpan(() => LinkTapCommand?.Execute(richTextLink)), start, end, SpanTypes.ExclusiveExclusive);
                }
            }
        }

        private TypefaceSpan CreateMonospaceSpan()
        {
            Typeface typeface = Typeface.Monospace;
            // The TypefaceSpan(Typeface) constructor exists only from Android 9 (API 28). Earlier
            // versions use the "monospace" family name.
            return typeface != null && Build.VERSION.SdkInt >= BuildVersionCodes.P
                ? new TypefaceSpan(typeface)
                : new TypefaceSpan("monospace");
        }

        /// <summary>
        /// Exactly Bold gives Bold, and exactly Italic gives Italic. Any style with both flags,
        /// such as Bold|Italic|Monospace, gives BoldItalic. Everything else gives Normal.
        /// </summary>
        private TypefaceStyle GetStyle(RichTextTextStyle style) =>
            style == RichTextTextStyle.Bold
                ? TypefaceStyle.Bold
                : style == RichTextTextStyle.Italic
                    ? TypefaceStyle.Italic
                    : style.HasFlag((RichTextTextStyle.Bold | RichTextTextStyle.Italic))
                        ? TypefaceStyle.BoldItalic
                        : TypefaceStyle.Normal;

        /// <summary>
        /// Replaces its character with a horizontal line across the full canvas width at the
        /// vertical middle of its line, and resizes that line to about 20 points.
        /// </summary>
        private class HorizontalRuleSpan : ReplacementSpan, ILineHeightSpan
        {
            private readonly Context _context;

            public HorizontalRuleSpan(Context context)
            {
                _context = context;
            }

            /// <summary>
            /// Zero width, so the carrier space takes no horizontal room.
            /// </summary>
            public override int GetSize(Paint paint, ICharSequence text, int start, int end, Paint.FontMetricsInt fm) => 0;

            public override void Draw(Canvas canvas, ICharSequence text, int start, int end, float x, int top, int y, int bottom, Paint paint)
            {
                paint.Color = DorvaLin.Core.Base.Resource.Colors.RichTextHorizontalRuleColor.ToAndroidColor();
                paint.StrokeWidth = (float) _context.ConvertPointsToPixels(1);
                // For example, top 100 and bottom 140 draw the line at y 120.
                int midLine = top + (bottom - top) / 2;
                canvas.DrawLine(0, midLine, canvas.Width, midLine, paint);
            }

            public void ChooseHeight(ICharSequence text, int start, int end, int spanstartv, int lineHeight, Paint.FontMetricsInt fm)
            {
                int originalHeight = fm.Descent - fm.Ascent;
                // A zero or negative height would make the ratio meaningless, so the metrics are
                // then left unchanged.
                if (originalHeight <= 0)
                {
                    return;
                }

                double targetHeight = _context.ConvertPointsToPixels(20);
                double ratio = targetHeight / originalHeight;
                // Descent is scaled by the ratio, and ascent is placed so that the line is
                // targetHeight tall. For example, with ascent -30, descent 10 and a target of 60
                // pixels, the ratio is 1.5, descent becomes 15 and ascent becomes -45.
                fm.Descent = (int) Math.Round(fm.Descent * ratio);
                fm.Ascent = (int) (fm.Descent - targetHeight);
            }
        }

        /// <summary>
        /// Adapts a plain action to ClickableSpan. LinkMovementMethod calls OnClick when the
        /// spanned text is tapped.
        /// </summary>
        private class LinkSpan : ClickableSpan
        {
            private readonly System.Action _action;

            public LinkSpan(System.Action action)
            {
                _action = action;
            }

            public override void OnClick(View widget)
            {
                _action?.Invoke();
            }
        }
    }
}
