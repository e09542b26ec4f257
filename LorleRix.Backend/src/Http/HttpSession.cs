/*
 * Runs HttpRequests against the endpoint reported by a session controller and keeps cookies across
 * calls. ExecuteAsync builds an absolute URI from the endpoint's base URI, the relative URL and
 * the query parameters. It passes that URI with the current cookies to the executor, then stores
 * any cookies from the response. Authentication and server-certificate failures go to the
 * controller, whose verdict decides whether the same request is retried or the exception is
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using LorleRix.Backend.Http.Exceptions;

namespace LorleRix.Backend.Http
{
    public class HttpSession : IHttpSession
    {
        private static readonly ILogger Logger = LogManager.Get<HttpSession>();

        private readonly IHttpSessionController _httpSessionController;
        private readonly IHttpExecutor _executor;
        /// <summary>
        /// Together with the next field, this caches the last base URI, keyed by the endpoint
        /// instance it was built from.
        /// </summary>
        private HttpEndpoint _knownEndpoint;
        private Uri _baseUriToKnownEndpoint;

        protected CookieContainer CookieContainer { get; }

        public string ServerHost => _httpSessionController.Endpoint.Host;

        public int ServerPort => _httpSessionController.Endpoint.Port;

        public bool Secure => _httpSessionController.Endpoint.Secure;

        public HttpSession(IHttpSessionController httpSessionController, IHttpExecutor executor, CookieContainer cookieContainer = null)
        {
            _httpSessionController = httpSessionController;
            _executor = executor;
            // A supplied container is used as is, so sessions given the same container see each
            // other's cookies.
            CookieContainer = cookieContainer ?? new CookieContainer();
        }

        public async Task<HttpResponse> ExecuteAsync(HttpRequest request, CancellationToken? cancellationToken = null)
        {
            var uri = ComposeUri(request.RelativeUrl, request.QueryParameters);
            var result = await ExecuteAsync(uri, request, cancellationToken);

            if (result.Cookies != null)
            {
                foreach (var cookie in result.Cookies)
                {
                    // Cookies are stored against the composed request URI once the retry loop has
                    // produced a response.
                    AddCookie(uri, cookie);
                }
            }

            return result;
        }

        private async Task<HttpResponse> ExecuteAsync(Uri uri, HttpRequest request, CancellationToken? cancellationToken)
        {
            // Repeats until the executor returns or a handler's verdict is Fail. Any other verdict
            // retries the same URI and request, and cookies are read again on each attempt.
            while (true)
            {
                try
                {
                    return await _executor.ExecuteAsync(uri, request, _httpSessionController.Endpoint, GetCookies(uri), cancellationToken);
                }
                catch (HttpRequestAuthenticationException)
                {
                    var verdictAuthFail = await HandleAuthenticationFailureAsync(uri);
                    if (verdictAuthFail == HttpFailureResolution.Fail) throw;
                }
                catch (HttpRequestServerCertificateException ex)
                {
                    var verdictCertFail = await HandleServerCertificateVerificationFailureAsync(uri, ex.ServerCertificate);
                    if (verdictCertFail == HttpFailureResolution.Fail) throw;
                }
            }
        }

        private async Task<HttpFailureResolution> HandleAuthenticationFailureAsync(Uri uri)
        {
            try
            {
                return await _httpSessionController.OnAuthenticationFailureAsync(uri);
            }
            catch (Exception ex)
            {
                // An exception from the controller is logged and turned into Fail, so the caller
                // receives the original authentication exception.
                Logger.Error("Failed handling an authentication failure.", ex);
                return HttpFailureResolution.Fail;
            }
        }

        private async Task<HttpFailureResolution> HandleServerCertificateVerificationFailureAsync(Uri uri, ServerCertificates.ServerCertificate serverCertificate)
        {
            try
            {
                return await _httpSessionController.OnServerCertificateVerificationFailureAsync(uri, serverCertificate);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed handling an server certificate verification failure.", ex);
                return HttpFailureResolution.Fail;
            }
        }

        public Uri ComposeUri(string relativePathQueryAndFragment)
        {
            return ComposeUri(relativePathQueryAndFragment, null);
        }

        private Uri ComposeUri(string relativePathQueryAndFragment, QueryParameterCollection queryParameters)
        {
            var baseUri = GetBaseUri();
            // Rejects a string that is absolute or does not parse. In that case the bare base URI
            // is returned and the query parameters are dropped.
            if (!Uri.TryCreate(relativePathQueryAndFragment, UriKind.Relative, out Uri relativeUri))
            {
                Logger.Error($"Failed to create relative URI from \"{relativePathQueryAndFragment}\".");
                return baseUri;
            }

            // Resolves the relative part against the base. For example, "a/b?x=1" becomes path
            // /a/b with query x=1 on the endpoint's host and port.
            var uri = new Uri(baseUri, relativeUri);
            if (queryParameters == null || !queryParameters.Any()) return uri;

            // Existing query text stays first and the assembled parameters follow after "&". For
            // example, "x=1" plus assembled "y=2" gives "x=1&y=2". The leading "?" is trimmed
            // because UriBuilder adds its own.
            return new UriBuilder(uri) { Query = string.IsNullOrEmpty(uri.Query) ? queryParameters.Assemble() : uri.Query.TrimStart('?') + "&" + queryParameters.Assemble() }.Uri;
        }

        private Uri GetBaseUri()
        {
            // Rebuilds the base URI when nothing is cached yet or the controller returns a
            // different endpoint object. Because the comparison is by reference, an equal but new
            // instance also causes a rebuild.
            if (!ReferenceEquals(_knownEndpoint, _httpSessionController.Endpoint) || _baseUriToKnownEndpoint == null)
            {
                _baseUriToKnownEndpoint = new UriBuilder(_httpSessionController.Endpoint.Scheme, _httpSessionController.Endpoint.Host, _httpSessionController.Endpoint.Port).Uri;
                _knownEndpoint = _httpSessionController.Endpoint;
            }

            return _baseUriToKnownEndpoint;
        }

        /// <summary>
        /// Lets the endpoint's authentication apply itself to a throwaway request message and
        /// handler, then yields each value of each request header as its own pair. Because this is
        /// an iterator, nothing is applied until the result is enumerated. When the endpoint has no
        /// authentication, nothing is yielded.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> GetAuthenticationHeaders()
        {
            if (_httpSessionController.Endpoint.Authentication != null)
            {
                var request = new HttpRequestMessage();
                var handler = new HttpClientHandler();
                _httpSessionController.Endpoint.Authentication.Apply(request, handler);
                foreach (var header in request.Headers)
                {
                    foreach (var value in header.Value)
                    {
                        yield return new KeyValuePair<string, string>(header.Key, value);
                    }
                }
            }
        }

        public IEnumerable<KeyValuePair<string, string>> GetCookies(string url)
        {
            // Returns no cookies, rather than throwing, for an empty, relative or unparsable URL.
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) return Enumerable.Empty<KeyValuePair<string, string>>();
            return GetCookies(uri).Select(cookie => new KeyValuePair<string, string>(cookie.Name, cookie.Value));
        }

        private void AddCookie(Uri uri, string cookieValue)
        {
            try
            {
                // Skips empty cookie strings. A malformed one is logged and dropped, so a single
                // bad cookie does not fail the response.
                if (string.IsNullOrEmpty(cookieValue)) return;
                CookieContainer.SetCookies(uri, cookieValue);
            }
            catch (CookieException ex)
            {
                Logger.Error("Failed setting cookie.", ex);
            }
        }

        private IEnumerable<Cookie> GetCookies(Uri uri)
        {
            // OfType converts the non-generic CookieCollection into Cookie objects that LINQ can
            // work with.
            return CookieContainer.GetCookies(uri).OfType<Cookie>();
        }
    }
}
