/*
 * Declares conversion in both directions between strings and either watch content or single watch
 * pages.
 */
using DorvaLin.Core.Watch.Content;

namespace DorvaLin.Core.Watch.Storage
{
    public interface IWatchContentSerializer
    {
        WatchContent DeserializeWatchContent(string content);

        WatchPage DeserializeWatchPage(string page);

        string SerializeWatchContent(WatchContent content);

        string SerializeWatchPage(WatchPage page);
    }
}
