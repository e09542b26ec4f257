/*
 * Content node that renders as a single newline when flattened to text.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField.Formatted.Content
{
	public class RichTextLineBreak: RichTextContentNode
	{
		#region Methods

		public override string ToString()
		{
			return "\n";
		}

		#endregion
	}
}
