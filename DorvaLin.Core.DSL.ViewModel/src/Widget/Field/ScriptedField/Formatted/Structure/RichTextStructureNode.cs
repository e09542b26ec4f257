/*
 * Base for block-level nodes that RichText holds directly.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField.Formatted.Structure
{
	public abstract class RichTextStructureNode: RichTextNode
	{
	}
}
