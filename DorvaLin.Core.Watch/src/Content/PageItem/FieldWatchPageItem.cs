/*
 * Immutable item pairing a plain string caption with a page value; it implements only the base
 * item interface.
 */
using DorvaLin.Core.Watch.Content.Focus;
using DorvaLin.Core.Watch.Content.PageValue;

namespace DorvaLin.Core.Watch.Content.PageItem
{
    public class FieldWatchPageItem : IWatchPageItem
    {
        public string Caption { get; }

        public WatchPageValue Value { get; }

        public FieldWatchPageItem(string caption, WatchPageValue value)
        {
            this.Caption = caption;
            this.Value = value;
        }
    }
}
