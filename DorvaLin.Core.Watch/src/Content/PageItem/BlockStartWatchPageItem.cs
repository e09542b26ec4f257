using DorvaLin.Core.Watch.Content.Focus;

namespace DorvaLin.Core.Watch.Content.PageItem
{
    /// <summary>
    /// Represents the start of a block of page items of a <see cref="Layout.LayoutGroup">layout group</see>
    /// </summary>
    public class BlockStartWatchPageItem : IWatchPageItem
    {
        public string Caption { get; }

        /// <summary>
        /// Caption is stored as given, including null.
        /// </summary>
        public BlockStartWatchPageItem(string caption)
        {
            this.Caption = caption;
        }
    }
}
