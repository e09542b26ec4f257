/*
 * Detects whether the login server redirects to another host, port or scheme, and lets the user
 * decide whether to follow the redirect. HandleRedirections builds an absolute URI from the login
 * data and follows redirects with the subclass's HttpClient. It then compares the final URI with
 * the original settings. When they differ it shows a confirmation dialog. If the user accepts, it
 * returns a new web service built from the redirected URI and first shows a hint when the redirect
 * moves from HTTP to HTTPS. Missing login data, an empty host or an unbuildable URI all count as
 * no redirect.
 */
namespace DorvaLin.Core.DSL.ViewModel.Login
{
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;

    using Base.Resource.Strings;

    using VelreRa.Http;

    using Framework.Layout.Dialog;

    public abstract class ServerRedirectHandlerBase : IServerRedirectHandler
    {
        private readonly IFollowRedirectionMethod _followRedirectionMethod;
        private readonly IDialogManager _dialogManager;

        protected ServerRedirectHandlerBase(IFollowRedirectionMethod followRedirectionMethod, IDialogManager dialogManager)
        {
            _followRedirectionMethod = followRedirectionMethod;
            _dialogManager = dialogManager;
        }

        /// <summary>
        /// A null redirected URI makes IsRedirected false, so any early null from GetRedirectedUri
        /// ends here with a not-redirected result.
        /// </summary>
        public async Task<RedirectDialogResult> HandleRedirections(LoginData loginData)
        {
            var redirectedUri = await GetRedirectedUri(loginData);

            if (!IsRedirected(loginData, redirectedUri))
            {
                return new RedirectDialogResult(false, false, loginData?.WebService);
            }

            var userAllowsRedirection = await ShowRedirectDialog(loginData, redirectedUri);
            // When the user declines, the original web service is returned unchanged.
            var updatedWebService = userAllowsRedirection ? await RedirectUser(loginData, redirectedUri) : loginData.WebService;
            return new RedirectDialogResult(true, userAllowsRedirection, updatedWebService);
        }

        /// <summary>
        /// Supplied by the subclass and wrapped anew for every redirect lookup.
        /// </summary>
        protected abstract HttpClient HttpClient { get; }

        private async Task<Uri> GetRedirectedUri(LoginData loginData)
        {
            if (loginData == null)
            {
                return null;
            }

            // Without a host no request can be built, so no redirect is looked up.
            if (string.IsNullOrEmpty(loginData.WebService?.Host))
            {
                return null;
            }

            var redirectedUri = await FollowRedirections(loginData);
            return redirectedUri;
        }

        private async Task<Uri> FollowRedirections(LoginData loginData)
        {
            var uri = GenerateUriForLoginData(loginData);
            if (uri == null)
            {
                return null;
            }

            var httpClientWrapper = new HttpClientWrapper
            {
                Client = HttpClient
            };
            var redirectedUri = await _followRedirectionMethod.FollowRedirections(httpClientWrapper, uri);
            return redirectedUri;
        }

        private Uri GenerateUriForLoginData(LoginData loginData)
        {
            if (loginData == null)
            {
                return null;
            }

            // The URI is built as scheme, host, colon, port, slash and base path. For example, Ssl
            // true, host h, port 8443 and base path api give https, h, 8443 and /api.
            var protocol = loginData.WebService.Ssl ? "https://" : "http://";
            // If TryCreate fails, uri stays null, and FollowRedirections then returns null.
            Uri.TryCreate(protocol + loginData.WebService.Host + ":" + loginData.WebService.Port + "/" + loginData.WebService.BasePath, UriKind.Absolute, out var uri);
            return uri;
        }

        private async Task<WebService> RedirectUser(LoginData loginData, Uri redirectedUri)
        {
            // The HTTPS hint is shown only when the original setting was plain HTTP and the
            // redirect uses HTTPS, and it is awaited before the new settings are returned.
            if (!loginData.WebService.Ssl && UriIsUsingSsl(redirectedUri))
            {
                await ShowServerRedirectedToHttpsNotification();
            }

            // Host, port and SSL come from the redirected URI. The base path is kept from the
            // original settings, not taken from the redirected path.
            return new WebService
            {
                BasePath = loginData.WebService.BasePath,
                Ssl = UriIsUsingSsl(redirectedUri),
                Port = redirectedUri.Port,
                Host = redirectedUri.Host
            };
        }

        private async Task ShowServerRedirectedToHttpsNotification()
        {
            var dialog = DialogBuilder.CreateDialog(Strings.DialogHintTitle, Strings.RedirectionFromServerNotificationPopupCaption)
                .WithPositiveAction(Strings.DialogOkButtonText)
                .Build();
            await _dialogManager.ShowDialogAsync(dialog);
        }

        private bool IsRedirected(LoginData originalLoginData, Uri redirectedUri)
        {
            if (originalLoginData == null || redirectedUri == null)
            {
                return false;
            }

            // Any one difference counts as a redirect: the host (compared ignoring case), the
            // port, or the scheme. A change only in path or query is not a redirect.
            return !originalLoginData.WebService.Host.Equals(redirectedUri.Host, StringComparison.OrdinalIgnoreCase)
                   || originalLoginData.WebService.Port != redirectedUri.Port
                   || originalLoginData.WebService.Ssl != UriIsUsingSsl(redirectedUri);
        }

        private bool UriIsUsingSsl(Uri uri)
        {
            // A null URI counts as not using SSL.
            return uri?.AbsoluteUri?.StartsWith("https", StringComparison.OrdinalIgnoreCase) ?? false;
        }

        private async Task<bool> ShowRedirectDialog(LoginData loginData, Uri redirectedUri)
        {
            var redirectDialogMessage = string.Format(Strings.ServerRedirectionNotification, loginData.WebService.Host + ":" + loginData.WebService.Port, redirectedUri.Host + ":" + redirectedUri.Port);
            // Stays false unless the OK action runs, so closing the dialog without either action
            // is treated as declining.
            var userAllowsRedirection = false;
            var dialog = DialogBuilder.CreateDialog(Strings.DialogHintTitle, redirectDialogMessage)
                .WithPositiveAction(Strings.DialogOkButtonText, () => userAllowsRedirection = true)
                .WithNegativeAction(Strings.DialogCancel, () => userAllowsRedirection = false)
                .Build();
            // The dialog is awaited, so the flag holds the user's choice when it is returned.
            await _dialogManager.ShowDialogAsync(dialog);
            return userAllowsRedirection;
        }
    }
}
