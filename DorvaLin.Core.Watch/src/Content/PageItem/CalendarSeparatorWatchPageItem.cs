/*
 * Immutable separator item holding an anchor, which satisfies the anchor interface, and a caption
 * as a page value.
 */
using DorvaLin.Core.Watch.Content.Focus;
using DorvaLin.Core.Watch.Content.PageValue;

namespace DorvaLin.Core.Watch.Content.PageItem
{
    public class CalendarSeparatorWatchPageItem : IWatchPageItemWithAnchor
    {
        public string Anchor { get; }

        public WatchPageValue Caption { get; }
        
        public CalendarSeparatorWatchPageItem(string anchor, WatchPageValue caption)
        {
            this.Anchor = anchor;
            this.Caption = caption;
        }
    }
}
