/*
 * Abstract base for focus conditions, holding only an anchor string set once by a subclass.
 */
namespace DorvaLin.Core.Watch.Content.Focus
{
    public abstract class WatchPageFocusCondition
    {
        public string Anchor { get; }

        protected WatchPageFocusCondition(string anchor)
        {
            this.Anchor = anchor;
        }
    }
}
