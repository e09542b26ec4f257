/*
 * Styled run of text inside a paragraph. It is visible only when its value is non-empty. Its
 * plain-text form is the raw value, so a null value makes ToString return null.
 */
namespace DorvaLin.Core.Framework.Common.Text.RichTexts.Content
{
    public class RichTextText : RichTextContentNode
    {
        public string Value { get; }
        public RichTextTextStyle Style { get; }

        public RichTextText(string value, RichTextTextStyle style)
        {
            Value = value;
            Style = style;
        }

        public override bool HasVisibleContent()
        {
            return !string.IsNullOrEmpty(Value);
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
