/*
 * Immutable list item with an image id, caption and description page values, and a target page id;
 * as both an image item and a navigation item, it can be handled through either interface.
 */
using DorvaLin.Core.Watch.Content.Focus;
using DorvaLin.Core.Watch.Content.PageValue;

namespace DorvaLin.Core.Watch.Content.PageItem
{
    public class RecordListWatchPageItem : IWatchPageItemWithNavigation, IWatchPageItemWithImage
    {
        public string ImageId { get; }

        public WatchPageValue Caption { get; }

        public WatchPageValue Description { get; }

        public string TargetPageId { get; }

        public RecordListWatchPageItem(string image, WatchPageValue caption, WatchPageValue description, string target)
        {
            this.ImageId = image;
            this.Caption = caption;
            this.Description = description;
            this.TargetPageId = target;
        }
    }
}
