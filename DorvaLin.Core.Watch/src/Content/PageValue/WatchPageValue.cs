/*
 * Abstract base of the page value kinds; its protected constructor lets only subclasses create
 * instances.
 */
namespace DorvaLin.Core.Watch.Content.PageValue
{
    public abstract class WatchPageValue
    {
        protected WatchPageValue()
        {
        }
    }
}
