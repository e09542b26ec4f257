/*
 * Structure node for a divider; it contributes no text when flattened.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField.Formatted.Structure
{
	public class RichTextHorizontalRule: RichTextStructureNode
	{
		public override string ToString()
		{
			return string.Empty;
		}
	}
}
