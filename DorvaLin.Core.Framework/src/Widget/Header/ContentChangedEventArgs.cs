/*
 * Reports which parts of a header changed; each property tests one flag of the HeaderContentItem
 * value given at construction.
 */
namespace DorvaLin.Core.Framework.Widget.Header
{
	public class ContentChangedEventArgs
	{
		private readonly HeaderContentItem _contentItems;

		public bool TitleChanged => _contentItems.HasFlag(HeaderContentItem.Title);
		public bool OverflowItemsChanged => _contentItems.HasFlag(HeaderContentItem.OverflowItems);

		public ContentChangedEventArgs(HeaderContentItem contentItems)
		{
			_contentItems = contentItems;
		}
	}
}
