/*
 * An immutable outcome of adding or removing a link. Because the constructor is private, results
 * can only be built through the four factory methods. Each result pairs a success flag with the
 * link and the kind of change. Only the failure factories can carry a message for display.
 */
namespace DorvaLin.Core.Framework.Data.Linking
{
    public class CoreLinkChangeResult
    {
        public static CoreLinkChangeResult Added(ICoreLink link)
        {
            return new CoreLinkChangeResult(true, link, CoreLinkChange.Added);
        }

        public static CoreLinkChangeResult Removed(ICoreLink link)
        {
            return new CoreLinkChangeResult(true, link, CoreLinkChange.Removed);
        }

        /// <summary>
        /// A failed add still records LinkChange as Added, so callers can tell which operation
        /// failed.
        /// </summary>
        public static CoreLinkChangeResult AddingFailed(ICoreLink link, string displayMessage = null)
        {
            return new CoreLinkChangeResult(false, link, CoreLinkChange.Added, displayMessage);
        }

        public static CoreLinkChangeResult RemovingFailed(ICoreLink link, string displayMessage = null)
        {
            return new CoreLinkChangeResult(false, link, CoreLinkChange.Removed, displayMessage);
        }

        public bool Success { get; }
        public ICoreLink Link { get; }
        public CoreLinkChange LinkChange { get; }
        public string DisplayMessage { get; }

        private CoreLinkChangeResult(
            bool success,
            ICoreLink link,
            CoreLinkChange linkChange,
            string displayMessage = null)
        {
            Success = success;
            Link = link;
            LinkChange = linkChange;
            DisplayMessage = displayMessage;
        }
    }
}
