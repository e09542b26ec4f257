/*
 * Extends the marker interface with a read-only target page id string.
 */
namespace DorvaLin.Core.Watch.Content.PageItem
{
    public interface IWatchPageItemWithNavigation : IWatchPageItem
    {
        string TargetPageId { get; }
    }
}
