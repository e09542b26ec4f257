/*
 * Immutable item holding one message string, set in the constructor; it implements only the base
 * item interface.
 */
using DorvaLin.Core.Watch.Content.Focus;

namespace DorvaLin.Core.Watch.Content.PageItem
{
    public class ListMessageWatchPageItem : IWatchPageItem
    {
        public string Message { get; }

        public ListMessageWatchPageItem(string message)
        {
            this.Message = message;
        }
    }
}
