/*
 * Styled run of text; ToString returns only Value, so the style is lost when rich text is
 * flattened to plain text.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField.Formatted.Content
{
	public class RichTextText: RichTextContentNode
	{
		#region Properties

		public string Value { get; }

		public RichTextTextStyle Style { get; }

		#endregion

		#region Constructor

		public RichTextText(string value, RichTextTextStyle style)
		{
			Value = value;
			Style = style;
		}

		#endregion

		#region Methods

		public override string ToString()
		{
			return Value;
		}

		#endregion
	}
}
