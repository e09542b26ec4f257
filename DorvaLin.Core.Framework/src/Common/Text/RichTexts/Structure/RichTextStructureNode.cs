/*
 * Base for block-level nodes that RichText holds directly, such as paragraphs and horizontal
 * rules.
 */
namespace DorvaLin.Core.Framework.Common.Text.RichTexts.Structure
{
    public abstract class RichTextStructureNode : RichTextNode
    {
    }
}
