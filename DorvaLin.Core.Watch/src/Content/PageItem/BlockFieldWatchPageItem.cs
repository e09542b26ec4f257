/*
 * Subclass of FieldWatchPageItem that adds nothing; its only constructor passes caption and value
 * straight to the base.
 */
using DorvaLin.Core.Watch.Content.PageValue;

namespace DorvaLin.Core.Watch.Content.PageItem
{
    public class BlockFieldWatchPageItem : FieldWatchPageItem
    {
        public BlockFieldWatchPageItem(string caption, WatchPageValue value) : base(caption, value) { }
    }
}
