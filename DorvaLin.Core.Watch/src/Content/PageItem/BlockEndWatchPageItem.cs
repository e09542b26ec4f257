using DorvaLin.Core.Watch.Content.Focus;

namespace DorvaLin.Core.Watch.Content.PageItem
{
    /// <summary>
    /// Represents the end of a block of page items of a <see cref="Layout.LayoutGroup">layout group</see>
    /// </summary>
    public class BlockEndWatchPageItem : IWatchPageItem
    {
        /// <summary>
        /// Carries no data; it only marks where the block opened by the matching start entry ends.
        /// </summary>
        public BlockEndWatchPageItem()
        {
        }
    }
}
