/*
 * Extends the marker interface with a read-only anchor string.
 */
namespace DorvaLin.Core.Watch.Content.PageItem
{
    public interface IWatchPageItemWithAnchor : IWatchPageItem
    {
        string Anchor { get; }
    }
}
