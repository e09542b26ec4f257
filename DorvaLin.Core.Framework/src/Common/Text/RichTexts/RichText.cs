/*
 * Top-level rich text made of an ordered list of block nodes. Its plain-text form joins the blocks
 * with newlines. It has visible content when any block does, and is invisible when the list is
 * empty.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Common.Text.RichTexts.Content;
using DorvaLin.Core.Framework.Common.Text.RichTexts.Structure;

namespace DorvaLin.Core.Framework.Common.Text.RichTexts
{
    public class RichText
    {
        public IReadOnlyList<RichTextStructureNode> Nodes { get; }

        public RichText(IEnumerable<RichTextStructureNode> nodes)
        {
            // Copying into a new list means later changes to the caller's sequence do not affect
            // this instance.
            Nodes = new List<RichTextStructureNode>(nodes);
        }

        public override string ToString()
        {
            return string.Join("\n", Nodes);
        }

        public bool HasVisibleContent()
        {
            return Nodes.Any(node => node.HasVisibleContent());
        }
    }
}
