/*
 * Base for inline nodes held by a paragraph, such as text, links and line breaks.
 */
namespace DorvaLin.Core.Framework.Common.Text.RichTexts.Content
{
    public abstract class RichTextContentNode : RichTextNode
    {
    }
}
