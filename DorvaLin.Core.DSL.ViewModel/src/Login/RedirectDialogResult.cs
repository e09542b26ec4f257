/*
 * Immutable result of the server redirect check: whether a redirect was found, whether the user
 * accepted it, and which web service to use next.
 */
namespace DorvaLin.Core.DSL.ViewModel.Login
{
    using VelreRa.Http;

    public class RedirectDialogResult
    {
        public bool IsRedirected { get; }

        public bool UserAllowsRedirection { get; }

        /// <summary>
        /// Holds the original web service when there was no redirect or the user declined it, and
        /// the new one when the user accepted.
        /// </summary>
        public IWebService UpdatedWebService { get; }

        public RedirectDialogResult(bool isRedirected, bool userAllowsRedirection, IWebService updatedWebService)
        {
            IsRedirected = isRedirected;
            UserAllowsRedirection = userAllowsRedirection;
            UpdatedWebService = updatedWebService;
        }
    }
}
