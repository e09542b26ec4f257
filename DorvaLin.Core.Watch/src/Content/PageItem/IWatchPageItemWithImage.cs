/*
 * Extends the marker interface with a read-only image id string.
 */
namespace DorvaLin.Core.Watch.Content.PageItem
{
    public interface IWatchPageItemWithImage : IWatchPageItem
    {
        string ImageId { get; }
    }
}
