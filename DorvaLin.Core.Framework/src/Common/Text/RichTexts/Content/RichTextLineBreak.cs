/*
 * Inline line break. It always counts as visible content and appears as a single newline in plain
 * text.
 */
namespace DorvaLin.Core.Framework.Common.Text.RichTexts.Content
{
    public class RichTextLineBreak : RichTextContentNode
    {
        public override bool HasVisibleContent()
        {
            return true;
        }

        public override string ToString()
        {
            return "\n";
        }
    }
}
