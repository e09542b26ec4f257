/*
 * Immutable flags describing HTML content: whether it is empty and whether it contains formatting.
 */
namespace DorvaLin.Core.Framework.Data.Text.Content.Formats
{
	internal readonly struct HtmlContentInfo
	{
		public bool IsEmpty { get; }
		public bool ContainsFormatting { get; }

		public HtmlContentInfo(bool isEmpty, bool containsFormatting)
		{
			IsEmpty=isEmpty;
			ContainsFormatting=containsFormatting;
		}
	}
}
