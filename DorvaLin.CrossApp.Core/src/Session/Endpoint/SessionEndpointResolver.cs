/*
 * Turns a user-typed server address into a verified session endpoint by building candidate REST
 * URLs, probing each one over HTTP and vetting any redirect the server answered with. ResolveAsync
 * is the entry point: it sends full URLs to GetEndpointFromAbsoluteUriAsync and bare
 * host[:port][/path] input to ResolveEndpointAsync, which tries candidates from
 * GetPossibleEndpointUrls in order. Each probe runs through ProbeAndCreateEndpointAsync and the
 * two CreateEndpointAsync overloads. These follow redirects by hand, handle certificate errors by
 * asking the user, and accept the server only if the login check looks like an authentication
 * challenge. CheckRedirectionAsync then decides whether a redirect is accepted silently, shown as
 * a notice, confirmed by the user or refused.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Backend.Http;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.CrossApp.Core.Backend.Http;
using DorvaLin.CrossApp.Core.Backend.Http.Client;
using LorleRix.Backend.Http.Exceptions;
using LorleRix.Backend.Http.ServerCertificates;
using LorleRix.Backend.Server.Configuration;

namespace DorvaLin.CrossApp.Core.Session.Endpoint
{
    internal class SessionEndpointResolver : ISessionEndpointResolver
    {
        private static readonly ILogger Logger = LogManager.Get<SessionEndpointResolver>();
        /// <summary>
        /// Applied to each probe's handler, so a single unresponsive candidate blocks the search
        /// for at most about ten seconds before the next one is tried.
        /// </summary>
        private static readonly TimeSpan ProbeTimeout = TimeSpan.FromSeconds(10);

        private readonly IServerConfiguration _serverConfiguration;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly INativeHttpClientHandlerFactory _nativeHttpClientHandlerFactory;
        private readonly IDialogManager _dialogManager;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        /// <summary>
        /// Splits bare input into host, an optional 1 to 5 digit port and an optional path starting
        /// with '/'. For example, "srv:8443/api" gives host "srv", port "8443" and path "/api". The
        /// port range is checked separately, because five digits still allow values such as 99999.
        /// </summary>
        private readonly Regex _serverAddressRegex = new Regex(@"^(?<host>[^:\/\s]+)(?::(?<port>\d{1,5}))?(?<path>\/[^:\s]*)?$", RegexOptions.CultureInvariant, TimeSpan.FromSeconds(5));
        /// <summary>
        /// Matches a single-label machine name with no dots, slashes or colons, optionally followed
        /// by a path, e.g. "myserver/api".
        /// </summary>
        private readonly Regex _machineNameWithPathRegex = new Regex(@"^[^\.\/:]+(?<path>\/[^:\s]*)?$", RegexOptions.CultureInvariant, TimeSpan.FromSeconds(5));
        /// <summary>
        /// Matches four dot-separated digit groups with an optional path. The digit values are not
        /// range-checked here.
        /// </summary>
        private readonly Regex _ipAddressWithPathRegex = new Regex(@"^\d+\.\d+\.\d+\.\d+(?<path>\/[^:\s]*)?$", RegexOptions.CultureInvariant, TimeSpan.FromSeconds(5));
       
        public SessionEndpointResolver(IServerConfiguration serverConfiguration, IHttpClientFactory httpClientFactory, INativeHttpClientHandlerFactory nativeHttpClientHandlerFactory, IDialogManager dialogManager, IDeviceInfoProvider deviceInfoProvider)
        {
            _serverConfiguration = serverConfiguration;
            _httpClientFactory = httpClientFactory;
            _nativeHttpClientHandlerFactory = nativeHttpClientHandlerFactory;
            _dialogManager = dialogManager;
            _deviceInfoProvider = deviceInfoProvider;
        }

        /// <summary>
        /// Cancellation passes through unchanged. Resolving errors are logged with the typed
        /// address appended and then rethrown as they are. Any other exception is logged and
        /// wrapped, so callers only have to handle SessionEndpointResolvingException or
        /// cancellation.
        /// </summary>
        public async Task<ISessionEndpoint> ResolveAsync(string serverAddress, bool autoAcceptCertificateIssues = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                return await ResolveSessionEndpointAsync(serverAddress, autoAcceptCertificateIssues, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (SessionEndpointResolvingException ex)
            {
                // Trim drops the leading space that the appended part adds when the exception
                // message is empty.
                var message = (ex.Message + $" (\"{serverAddress}\")").Trim();
                if (ex.InnerException != null)
                {
                    Logger.Error(message, ex.InnerException);
                }
                else
                {
                    Logger.Error(message);
                }
                throw;
            }
            catch (Exception ex)
            {
                Logger.Error($"Unexpected error. (\"{serverAddress}\")", ex);
                throw new SessionEndpointResolvingException("Unexpected error.", ex);
            }
        }

        private async Task<SessionEndpoint> ResolveSessionEndpointAsync(string serverAddress, bool autoAcceptCertificateIssues, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(serverAddress))
            {
                throw new SessionEndpointResolvingException("An empty server address was specified.");
            }

            // Only input containing ":/" is treated as a URL. "srv:8080/x" contains no ":/" and
            // therefore goes to the regex path.
            if (serverAddress.Contains(":/"))
            {
                if (Uri.TryCreate(serverAddress, UriKind.Absolute, out var uri))
                {
                    return await GetEndpointFromAbsoluteUriAsync(serverAddress, uri, autoAcceptCertificateIssues, cancellationToken);
                }

                throw new SessionEndpointResolvingException("Specified server address looks like an URL but is invalid.");
            }

            return await ResolveEndpointAsync(serverAddress, autoAcceptCertificateIssues, cancellationToken);
        }

        private async Task<SessionEndpoint> GetEndpointFromAbsoluteUriAsync(string serverAddress, Uri uri, bool autoAcceptCertificateIssues, CancellationToken cancellationToken)
        {
            var absoluteUriPath = uri.GetComponents(UriComponents.Path, UriFormat.Unescaped);
            Uri restUri;
            if (string.IsNullOrEmpty(absoluteUriPath) || absoluteUriPath.Equals("/"))
            {
                restUri = new Uri(uri, _serverConfiguration.DefaultRestPath ?? "");
            }
            else if (uri.AbsoluteUri.EndsWith("/", StringComparison.Ordinal))
            {
                restUri = new Uri(uri.OriginalString.TrimEnd('/'), UriKind.Absolute);
            }
            else
            {
                restUri = uri;
            }

            var endpoint = await ProbeAndCreateEndpointAsync(serverAddress, restUri, autoAcceptCertificateIssues, cancellationToken);
            // The redirect check compares the URL the user typed against the endpoint the probe
            // ended on. A redirect that is refused throws here, and no other candidate is tried.
            await CheckRedirectionAsync(uri, endpoint.RestUri);
            return endpoint;
        }

        private async Task<SessionEndpoint> ResolveEndpointAsync(string serverAddress, bool autoAcceptCertificateIssues, CancellationToken cancellationToken)
        {
            Match serverAddressMatch;
            try
            {
                serverAddressMatch = _serverAddressRegex.Match(serverAddress);
            }
            catch (RegexMatchTimeoutException)
            {
                throw new SessionEndpointResolvingException("Server address regex timed out.");
            }
            if (serverAddressMatch.Success == false ||
                serverAddressMatch.Groups["host"].Success == false)
            {
                throw new SessionEndpointResolvingException("Server address is invalid.");
            }

            var resolvedServerAddress = serverAddressMatch.Groups["host"].Value;

            // The parsed port is kept apart from the address text, because GetPossibleEndpointUrls
            // uses it to choose the order of schemes.
            int? port = null;
            if (serverAddressMatch.Groups["port"].Success == true && int.TryParse(serverAddressMatch.Groups["port"].Value, out var parsedPort))
            {
                if (parsedPort == 0 || parsedPort > 65535)
                {
                    throw new SessionEndpointResolvingException("Server address contains an invalid port number.");
                }

                port = parsedPort;
                resolvedServerAddress = $"{resolvedServerAddress}:{parsedPort}";
            }

            if (serverAddressMatch.Groups["path"].Success)
            {
                var path = serverAddressMatch.Groups["path"].Value;
                // A bare "/" path counts as no path, so "srv/" and "srv" both get the default REST
                // path appended.
                resolvedServerAddress = path.Equals("/") ? $"{resolvedServerAddress}{_serverConfiguration.DefaultRestPath}" : $"{resolvedServerAddress}{path}";
            }
            else
            {
                resolvedServerAddress += _serverConfiguration.DefaultRestPath;
            }

            // Candidates are tried in order, and the first one that passes both the probe and the
            // redirect check wins. Timeouts, failed probes and refused redirects all surface as
            // SessionEndpointResolvingException, so they only skip to the next candidate.
            // Cancellation is not caught and ends the loop.
            foreach (var currentUri in GetPossibleEndpointUrls(resolvedServerAddress, port))
            {
                cancellationToken.ThrowIfCancellationRequested();

                try
                {
                    var endpoint = await ProbeAndCreateEndpointAsync(serverAddress, currentUri, autoAcceptCertificateIssues, cancellationToken);
                    await CheckRedirectionAsync(currentUri, endpoint.RestUri);
                    return endpoint;
                }
                catch (SessionEndpointResolvingException ex)
                {
                    Logger.Error(ex.Message, ex.InnerException);
                    continue;
                }
            }

            // Reached when every candidate failed or no candidate URL could be built.
            throw new SessionEndpointResolvingException("Failed resolving endpoint.");
        }

        /// <summary>
        /// Builds the ordered list of URLs to probe from "host[:port][path]". Candidates that
        /// Uri.TryCreate rejects are left out without an error.
        /// </summary>
        private IEnumerable<Uri> GetPossibleEndpointUrls(string urlPart, int? port)
        {
            var uris = new List<Uri>();

            void TryAddScheme(string scheme, int? portOverride = null)
            {
                if (!Uri.TryCreate($"{scheme}://{urlPart}", UriKind.Absolute, out var uri))
                {
                    return;
                }

                if (portOverride.HasValue)
                {
                    uri = new UriBuilder(uri) { Port = portOverride.Value }.Uri;
                }

                uris.Add(uri);
            }

            // For a bare machine name such as "myserver", HTTPS is tried first, then HTTP, then
            // HTTP on port 8080.
            if (!port.HasValue && _machineNameWithPathRegex.IsMatch(urlPart))
            {
                TryAddScheme("https");
                TryAddScheme("http");
                TryAddScheme("http", 8080);
            }
            else if (!port.HasValue && _ipAddressWithPathRegex.IsMatch(urlPart))
            {
                TryAddScheme("http", 8080);
                TryAddScheme("http");
                TryAddScheme("https");
            }
            else if (port == 80 || port == 8080)
            {
                TryAddScheme("http");
                TryAddScheme("https");
            }
            else
            {
                TryAddScheme("https");
                TryAddScheme("http");
            }

            return uris;
        }

        private async Task<SessionEndpoint> ProbeAndCreateEndpointAsync(string serverAddress, Uri restUri, bool autoAcceptCertificateIssues, CancellationToken cancellationToken)
        {
            if (!restUri.Scheme.Equals("http", StringComparison.OrdinalIgnoreCase) && !restUri.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase))
            {
                throw new SessionEndpointResolvingException($"Invalid scheme {restUri.Scheme} specified in \"{restUri}\".");
            }

            try
            {
                return await Task.Run(async () => await CreateEndpointAsync(serverAddress, restUri, autoAcceptCertificateIssues, cancellationToken), cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // If the operation was cancelled while the caller's token is still not cancelled,
                // the cancellation came from inside the probe. It is reported as a probe timeout
                // so that the candidate loop moves on instead of stopping.
                if (cancellationToken.IsCancellationRequested == false)
                {
                    throw new SessionEndpointResolvingException($"Server URL probing timed out for \"{restUri}\"");
                }

                throw;
            }
            catch (Exception ex)
            {
                if (ex is SessionEndpointResolvingException)
                {
                    throw;
                }

                throw new SessionEndpointResolvingException($"Server URL probing failed for \"{restUri}\"", ex);
            }
        }

        /// <summary>
        /// Sets up one client per probe with the short timeout. Automatic redirects are turned off
        /// so that FollowRedirectsAsync sees every 3xx response itself.
        /// </summary>
        private async Task<SessionEndpoint> CreateEndpointAsync(string serverAddress, Uri restUri, bool autoAcceptCertificateIssues, CancellationToken cancellationToken)
        {
            var httpClientHandler = _nativeHttpClientHandlerFactory.Create();
            httpClientHandler.Timeout = ProbeTimeout;
            httpClientHandler.AllowAutoRedirect = false;
            using (var httpClient = _httpClientFactory.Create(httpClientHandler))
            {
                try
                {
                    return await CreateEndpointAsync(serverAddress, httpClient, httpClientHandler, restUri, cancellationToken);
                }
                catch (HttpRequestServerCertificateException ex)
                {
                    // With autoAcceptCertificateIssues set, no dialog is shown and the presented
                    // certificate is accepted as it is.
                    if (!autoAcceptCertificateIssues)
                    {
                        var hostApproval = new HttpConnectionApprovalRequester(_dialogManager, _deviceInfoProvider, Strings.CancelButtonCaption);

                        // The server is trusted if...
                        // - auto accept cert. issues if forced, or
                        // - the user accepts it
                        if (!await hostApproval.RequestEndpointServerTrustApprovalAsync(ex.ServerCertificate, restUri))
                        {
                            // Rethrowing through ExceptionDispatchInfo keeps the original stack
                            // trace. ProbeAndCreateEndpointAsync then wraps the error as a probe
                            // failure.
                            ExceptionDispatchInfo.Capture(ex).Throw();
                        }
                    }

                    // Trusts exactly the certificate the server presented, retries once on the
                    // same client and stores that trust in the resulting endpoint. A second
                    // certificate error on the retry is not caught here.
                    httpClientHandler.CustomServerTrust = ServerTrustConfiguration.FromServerCertificate(ex.ServerCertificate);
                    return await CreateEndpointAsync(serverAddress, httpClient, httpClientHandler, restUri, cancellationToken);
                }
            }
        }

        private async Task<SessionEndpoint> CreateEndpointAsync(string serverAddress, HttpClient httpClient, NativeHttpClientHandler httpClientHandler, Uri restUri, CancellationToken cancellationToken)
        {
            var redirectedUri = await FollowRedirectsAsync(httpClient, restUri, cancellationToken);
            var testUri = new Uri(redirectedUri.AbsoluteUri + "/v1.0/checklogin");

            using (var statusResponse = await httpClient.GetAsync(testUri, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
            {
                // A response that is neither a 401 nor carries a WWW-Authenticate or X-Auth-Failure-Reason header
                // indicates that we did not find a ZALDETOR server at the address tested.
                if (statusResponse.StatusCode != HttpStatusCode.Unauthorized && !statusResponse.Headers.Contains("WWW-Authenticate") && !statusResponse.Headers.Contains("X-Auth-Failure-Reason"))
                {
                    throw new SessionEndpointResolvingException($"Server URL probing returned {(int)statusResponse.StatusCode} for \"{redirectedUri}\"");
                }

                var endpointUri = new Uri(redirectedUri.AbsoluteUri + "/", UriKind.Absolute);
                return new SessionEndpoint(serverAddress, endpointUri, httpClientHandler.CustomServerTrust);
            }
        }

        /// <summary>
        /// Issues plain GETs and follows redirects by hand, returning the first URL that does not
        /// answer with a redirect. With MaxRedirects = 10 the loop makes at most 11 requests. If
        /// the 11th response is still a redirect, it throws.
        /// </summary>
        private async Task<Uri> FollowRedirectsAsync(HttpClient httpClient, Uri startUri, CancellationToken cancellationToken)
        {
            const int MaxRedirects = 10;
            var uri = startUri;
            for (var redirectionIndex = 0; redirectionIndex <= MaxRedirects; ++redirectionIndex)
            {
                using (var response = await httpClient.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
                {
                    if (!IsRedirectResponse(response))
                    {
                        return uri;
                    }

                    var redirectUriCandidate = response.Headers.Location;
                    if (!redirectUriCandidate.IsAbsoluteUri)
                    {
                        // A relative Location header is resolved against the URL that was just
                        // requested.
                        redirectUriCandidate = new Uri(uri, redirectUriCandidate);
                    }

                    if (redirectUriCandidate.AbsolutePath.Equals("/"))
                    {
                        var builder = new UriBuilder(redirectUriCandidate)
                        {
                            Path = uri.GetComponents(UriComponents.Path, UriFormat.Unescaped)
                        };
                        uri = builder.Uri;
                    }
                    else
                    {
                        uri = redirectUriCandidate;
                    }
                }
            }

            throw new SessionEndpointResolvingException("Reached maximum number of redirects");
        }

        /// <summary>
        /// Only 301, 302, 303 and 307 count as redirects. Any other status, 308 included, ends the
        /// redirect loop as a final response.
        /// </summary>
        private bool IsRedirectResponse(HttpResponseMessage response)
        {
            return response.StatusCode == HttpStatusCode.Moved ||
                   response.StatusCode == HttpStatusCode.Found ||
                   response.StatusCode == HttpStatusCode.RedirectMethod ||
                   response.StatusCode == HttpStatusCode.RedirectKeepVerb;
        }

        /// <summary>
        /// The order of the checks decides the outcome. The same scheme and host (the port is not
        /// compared) is accepted silently. A change from https to http is always refused. An
        /// upgrade from http to https on the same host only shows a notice. Every other change,
        /// such as a move to a different host, needs the user's confirmation.
        /// </summary>
        private async Task CheckRedirectionAsync(Uri sourceUri, Uri targetUri)
        {
            if (IsSameSchemeAndHost(sourceUri, targetUri))
            {
                return;
            }

            if (IsInsecureRedirect(sourceUri, targetUri))
            {
                throw new SessionEndpointResolvingException("Server redirected to insecure location.");
            }
            if (IsSameHostHttpsRedirect(sourceUri, targetUri))
            {
                // We don't ask the user in this case
                await _dialogManager.ShowDialogAsync(Strings.DialogHintTitle, Strings.RedirectionFromServerNotificationPopupCaption);
                
                return;
            }
            if (!await RequestRedirectConfirmationAsync(sourceUri, targetUri))
            {
                throw new SessionEndpointResolvingException($"Redirection from {sourceUri} to {targetUri} rejected.");
            }
        }

        private bool IsInsecureRedirect(Uri sourceUri, Uri targetUri)
        {
            return sourceUri.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase) && targetUri.Scheme.Equals("http", StringComparison.OrdinalIgnoreCase);
        }

        private bool IsSameSchemeAndHost(Uri sourceUri, Uri targetUri)
        {
            return sourceUri.Scheme.Equals(targetUri.Scheme, StringComparison.OrdinalIgnoreCase) && sourceUri.Host.Equals(targetUri.Host, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsSameHostHttpsRedirect(Uri sourceUri, Uri targetUri)
        {
            return sourceUri.Host.Equals(targetUri.Host, StringComparison.OrdinalIgnoreCase) && sourceUri.Scheme.Equals("http", StringComparison.OrdinalIgnoreCase) && targetUri.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Describes each side as host plus scheme, e.g. "srv (http)" and "other (https)". Only the
        /// positive dialog result counts as acceptance, so cancelling or dismissing the dialog
        /// refuses the redirect.
        /// </summary>
        private async Task<bool> RequestRedirectConfirmationAsync(Uri sourceUri, Uri targetUri)
        {
            var source = sourceUri.Host + " (" + sourceUri.Scheme + ")";
            var target = targetUri.Host + " (" + targetUri.Scheme + ")";

            var dialogViewModel = DialogBuilder.CreateDialog(Strings.DialogHintTitle, string.Format(Strings.ServerRedirectionNotification, source, target))
                .WithPositiveAction(Strings.DialogOkButtonText)
                .WithNegativeAction(Strings.DialogCancel)
                .Build();

            var result = await _dialogManager.ShowDialogAsync(dialogViewModel);
            return result == DialogResult.Positive;
        }
    }
}
