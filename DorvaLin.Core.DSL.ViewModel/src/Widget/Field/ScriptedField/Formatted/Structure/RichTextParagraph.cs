/*
 * Paragraph node holding its own copy of the content nodes. Flattening concatenates their text
 * with no separator, so line breaks inside a paragraph come only from RichTextLineBreak nodes.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField.Formatted.Content;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField.Formatted.Structure
{
	public class RichTextParagraph: RichTextStructureNode
	{
		#region Properties

		public IReadOnlyList<RichTextContentNode> Content { get; }

		#endregion

		#region Constructor

		public RichTextParagraph(IEnumerable<RichTextContentNode> content)
		{
			Content = new List<RichTextContentNode>(content);
		}

		#endregion

		#region Methods

		public override string ToString()
		{
			return string.Join(string.Empty, Content);
		}

		#endregion
	}
}
