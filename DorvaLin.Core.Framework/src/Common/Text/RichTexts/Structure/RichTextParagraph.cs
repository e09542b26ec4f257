/*
 * Block of inline content copied from the given sequence. It is visible when any inline node is.
 * Its plain text joins the inline nodes with no separator, so a break inside the paragraph shows
 * up only through a line break node's newline.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Common.Text.RichTexts.Content;

namespace DorvaLin.Core.Framework.Common.Text.RichTexts.Structure
{
    public class RichTextParagraph : RichTextStructureNode
    {
        public IReadOnlyList<RichTextContentNode> Content { get; }

        public RichTextParagraph(IEnumerable<RichTextContentNode> content)
        {
            Content = new List<RichTextContentNode>(content);
        }

        public override bool HasVisibleContent()
        {
            return Content.Any(node => node.HasVisibleContent());
        }

        public override string ToString()
        {
            return string.Join(string.Empty, Content);
        }
    }
}
