/*
 * Sends backend HTTP requests through a ModernHttpClient NativeMessageHandler and turns failures
 * into backend exceptions. The protected ExecuteAsync checks the shared self-signed flag, times
 * the call and calls ExecuteRequest, which builds the request message, gets a handler configured
 * for the host and sends the message through GetResponse. For HTTPS, ShouldUseCustomVerification
 * probes each host once and caches in _sslServerDictionary whether the certificate manager must
 * verify it. Certificate failures surface as SSLNotTrustedException; for non-login URLs the
 * certificate manager is also notified. Other errors go through WrapException, which tells the
 * reachability observer when the connection is gone, and each call that returns marks the server
 * reachable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Http;
using VelreRa.Logging;
using VelreRa.Storage;
using ModernHttpClient;
using LorleRix.Backend.Interface.Http.Exception;
using LorleRix.Backend.Interface.Http.Interfaces;
using LorleRix.Backend.Interface.Strings;

namespace LorleRix.Backend.Interface.Http
{
    /// <summary>
    /// the executor to be used for http calls
    /// </summary>
    public class ModernHttpExecutor : HttpExecutorBase
    {
        /// <summary>
        /// A call is logged as long running only when it takes more than this many milliseconds; a
        /// call of exactly 5000 ms is not logged.
        /// </summary>
        private const long MINIMUM_LOGGED_CALL_MSECS = 5000;

        private static readonly ILogger Logger = LogManager.Get<ModernHttpExecutor>();

        private readonly ICertificateManager _certificateManager;
        /// <summary>
        /// Per-host cache of the probe result, where true means the host failed standard
        /// certificate validation and needs custom verification. It is keyed by host only, so two
        /// ports on one host share an entry, and it lives as long as this executor.
        /// </summary>
        private readonly Dictionary<string, bool> _sslServerDictionary = new Dictionary<string, bool>();
        private readonly IServerReachabilityObserver _serverReachabilityObserver;

        /// <summary>
        /// Process-wide flag shared by all executors. It is set after an error matched by
        /// IsWindowsCertificateException on a non-login URL, and from then on every non-login HTTPS
        /// request throws SSLNotTrustedException before sending. Nothing in this class resets it.
        /// </summary>
        public static bool LastSslSelfSignedConnectionInvalid = false;

        public ModernHttpExecutor(ILoginData loginData, ICertificateManager certificateManager, IServerReachabilityObserver serverReachabilityObserver) : base(loginData)
        {
            _certificateManager = certificateManager;
            _serverReachabilityObserver = serverReachabilityObserver;
        }

        /// <summary>
        /// Only exceptions thrown synchronously while the base call starts reach this catch; a
        /// fault stored in the returned task passes unchanged to whoever awaits it.
        /// </summary>
        public override Task<HttpResponse> ExecuteAsync(HttpRequest request, CancellationToken? cancellationToken = default(CancellationToken?))
        {
            try
            {
                return base.ExecuteAsync(request, cancellationToken);
            }
            catch (System.Exception e)
            {
                throw WrapException(e);
            }
        }

        protected override async Task<HttpResponse> ExecuteAsync(string url, HttpRequest request,
            CancellationToken? cancellationToken)
        {
            try
            {
                // Login URLs (containing checklogin) are exempt from the flag. The exception
                // thrown here is caught by the SSLNotTrustedException handler below, which
                // notifies the certificate manager for non-login URLs.
                if (LastSslSelfSignedConnectionInvalid && IsUrlWithSsl(url) && !IsLogin(url))
                {
                    throw new SSLNotTrustedException(new Uri(url));
                }
                // Times only the network round trip, including reading or saving the body inside
                // GetResponse.
                var stopwatch = new Stopwatch();
                stopwatch.Start();
                var response = await ExecuteRequest(url, request, cancellationToken);
                stopwatch.Stop();
                if (stopwatch.ElapsedMilliseconds > MINIMUM_LOGGED_CALL_MSECS)
                {
                    LogLongRunningCall(url, stopwatch.ElapsedMilliseconds, request);
                }
                // Reached only when ExecuteRequest returned without throwing, and GetResponse
                // throws for every non-success status.
                _serverReachabilityObserver.ServerIsReachable();
                return response;
            }
            catch (SSLNotTrustedException)
            {
                // Certificate exceptions are rethrown unwrapped, after the certificate manager has
                // been notified for non-login URLs.
                HandleCertificateErrorAfterLogin(url);
                throw;
            }
            catch (SSLSelfSignedCertificateNotValidException)
            {
                HandleCertificateErrorAfterLogin(url);
                throw;
            }
            catch (WebException exception)
            {
                var webExceptionStatus = exception.Status;
                // The status is compared by its name, TrustFailure, rather than by enum member,
                // and is then turned into SSLNotTrustedException instead of being wrapped.
                if (((webExceptionStatus).ToString()).Equals("TrustFailure"))
                {
                    HandleCertificateErrorAfterLogin(url);
                    throw new SSLNotTrustedException(new Uri(url));
                }
                throw WrapException(exception);
            }
            catch (OperationCanceledException operationCanceledException)
            {
                throw WrapException(operationCanceledException);
            }
            catch (System.Exception e) when (!(e is BackendException))
            {
                // This catch takes every exception that is not already a BackendException. Those
                // matching the certificate HResults become SSLNotTrustedException; all others are
                // wrapped.
                if (IsWindowsCertificateException(e))
                {
                    // For non-login URLs this also sets the shared fail-fast flag; a login URL
                    // leaves the flag untouched.
                    if (!IsLoginWithSsl(url))
                    {
                        HandleCertificateErrorAfterLogin(url);
                        LastSslSelfSignedConnectionInvalid = true;
                    }
                    throw new SSLNotTrustedException(new Uri(url));
                }
                throw WrapException(e);
            }
            catch (System.Exception e) when (e.InnerException is WebException)
            {
                // The filter above takes every non-BackendException, so only a BackendException
                // can get here. One whose inner exception is a WebException is wrapped from that
                // inner exception; any other BackendException propagates as is.
                throw WrapException(e.InnerException);
            }

        }

        /// <summary>
        /// HTTPS login calls are excluded, so the certificate manager hears of a changed server
        /// certificate only for other URLs, and it is passed null.
        /// </summary>
        private void HandleCertificateErrorAfterLogin(string url)
        {
            if (!IsLoginWithSsl(url))
            {
                _certificateManager.HandleCertificateChangedOnServer(null);
            }
        }

        /// <summary>
        /// Mapping is delegated to BackendExceptionWrapper, and a NoConnectionException result also
        /// marks the server unreachable. The caller throws the returned exception.
        /// </summary>
        private System.Exception WrapException(System.Exception webException)
        {
            var wrapExceptionTask = BackendExceptionWrapper.WrapException(webException);

            if (wrapExceptionTask is NoConnectionException)
            {
                _serverReachabilityObserver.ServerIsUnreachable();
            }

            return wrapExceptionTask;
        }

        /// <summary>
        /// Builds the message, obtains a handler for the URL's host and port and sends the message.
        /// A cancellation during an HTTPS login can be turned into a certificate error that carries
        /// the handler's diagnostics.
        /// </summary>
        private async Task<HttpResponse> ExecuteRequest(string url, HttpRequest request,
            CancellationToken? cancellationToken)
        {
            Uri uri;
            try
            {
                // A malformed url raises UriFormatException, a FormatException subclass, which is
                // wrapped before any handler is created.
                uri = new Uri(url);
            }
            catch (FormatException exception)
            {
                throw BackendExceptionWrapper.WrapException(exception);
            }

            var requestMessage = CreateRequestMessage(url, request);
            var handler = await GetNativeMessageHandler(uri.Host, uri.Port,
                                        url.StartsWith("https://", StringComparison.OrdinalIgnoreCase),
                                        url.Contains("checklogin"));

            // The same request timeout is set on both the handler and the client.
            handler.Timeout = request.Timeout;

            // Without login data the handler keeps its default proxy and credential settings.
            if (LoginData != null)
            {
                handler.Proxy = LoginData.Proxy;

                handler.UseDefaultCredentials = LoginData.UseDefaultCredentials;
            }

            // The client is disposed when this block ends, which by default also disposes the
            // handler. GetResponse has finished reading or saving the body before that happens.
            using (var client = new HttpClient(handler) { Timeout = request.Timeout })
            {
                try
                {
                    return await GetResponse(request, cancellationToken, client, requestMessage);
                }
                catch (SSLSelfSignedCertificateNotValidException exception)
                {
                    // The handler's expired-date and hostname details are appended to the message;
                    // when the handler recorded neither, the original exception is rethrown
                    // unchanged.
                    var sslCertificateErrorMessage = GetSslCertificateErrorMessage(handler);

                    if (string.IsNullOrEmpty(sslCertificateErrorMessage))
                    {
                        throw;
                    }

                    throw new SSLSelfSignedCertificateNotValidException(
                        $"{exception.Message}: {sslCertificateErrorMessage}");
                }
                catch (OperationCanceledException exception)
                {
                    // During an HTTPS login, a cancellation is reported as
                    // SSLSelfSignedCertificateNotValidException when the host uses custom
                    // verification and the handler recorded certificate details; otherwise it is
                    // rethrown.
                    if (IsLoginWithSsl(url))
                    {
                        // This is normally a cache hit, because GetNativeMessageHandler already
                        // probed and stored this host.
                        var useCustomCertificateVerification = await ShouldUseCustomVerification(uri.Host, uri.Port);

                        var sslCertificateErrorMessage = GetSslCertificateErrorMessage(handler);
                        if (useCustomCertificateVerification && !string.IsNullOrEmpty(sslCertificateErrorMessage))
                        {
                            throw new SSLSelfSignedCertificateNotValidException(sslCertificateErrorMessage);
                        }
                    }
                    // Rethrows the cancellation with its original stack trace preserved.
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
            }

            return null;
        }

        /// <summary>
        /// Concatenates up to two localized messages, and an empty result means no certificate
        /// problem was recorded. Example: with an expired date set and hostname
        /// "a.example,b.example", the result is the expired message followed by the hostname
        /// message filled with a.example and b.example.
        /// </summary>
        private string GetSslCertificateErrorMessage(NativeMessageHandler handler)
        {
            var sslCertificateErrorMessage = String.Empty;
            if (!string.IsNullOrEmpty(handler.CertificateExpiredDate))
            {
                sslCertificateErrorMessage +=
                    String.Format(Strings.Strings.SslCertificateExpiredErrorMessage, handler.CertificateExpiredDate);
            }
            // CertificateInvalidHostname is split on commas, and only its first two parts are
            // used.
            if (!string.IsNullOrEmpty(handler.CertificateInvalidHostname))
            {
                sslCertificateErrorMessage +=
                    String.Format(Strings.Strings.SslCertificateHostnameInvalidErrorMessage,
                        handler.CertificateInvalidHostname.Split(',')[0], handler.CertificateInvalidHostname.Split(',')[1]);
            }

            return sslCertificateErrorMessage;
        }

        /// <summary>
        /// Creates a new handler for every request, with caching disabled and gzip decompression
        /// where the handler supports it. Custom verification is set up only for HTTPS hosts whose
        /// probe failed.
        /// </summary>
        private async Task<NativeMessageHandler> GetNativeMessageHandler(string host, int port, bool useSsl, bool shouldHandleCertificateErrors)
        {
            // Plain HTTP short-circuits here, so it never probes or touches the cache.
            var shouldUseCustomVerification = useSsl && await ShouldUseCustomVerification(host, port);

            var handler = new NativeMessageHandler(false, shouldUseCustomVerification, shouldHandleCertificateErrors, null);

            if (handler.SupportsAutomaticDecompression)
            {
                handler.AutomaticDecompression = DecompressionMethods.GZip;
            }

            handler.DisableCaching = true;

            if (shouldUseCustomVerification)
            {
                _certificateManager.SetupHandlerForCustomVerification(handler);
            }

            return handler;
        }

        /// <summary>
        /// Returns the inverse of the probe, so a host whose certificate passes standard validation
        /// needs no custom verification. The first call for a host probes the network and caches
        /// the answer; later calls reuse it for any port.
        /// </summary>
        private async Task<bool> ShouldUseCustomVerification(string host, int port)
        {
            if (_sslServerDictionary.TryGetValue(host, out var shouldUseCustomVerification))
            {
                return shouldUseCustomVerification;
            }

            var serverHasValidSslCertificate = await ServerHasValidSslCertificate(host, port);

            _sslServerDictionary[host] = !serverHasValidSslCertificate;

            return !serverHasValidSslCertificate;
        }

        private async Task<bool> ServerHasValidSslCertificate(string host, int port)
        {
            var url = $"https://{host}:{port}/";

            var httpClientHandler = new NativeMessageHandler(false, false, false, null);

            var httpClient = new HttpClient(httpClientHandler) { Timeout = TimeSpan.FromSeconds(10) };

            try
            {
                await httpClient.GetAsync(url);
                return true;
            }
            catch (SSLNotTrustedException)
            {
                return false;
            }
            catch (System.Exception exception)
            {
                return !IsWindowsCertificateException(exception) && !IsCertificateException(exception);
            }
        }

        /// <summary>
        /// Compares the innermost exception's HResult with four fixed values; any other value gives
        /// false.
        /// </summary>
        private bool IsWindowsCertificateException(System.Exception exception)
        {
            var baseException = exception.GetBaseException();
            if (baseException.HResult.Equals(-2146233087) ||
                baseException.HResult.Equals(-2147012851) ||
                baseException.HResult.Equals(-2147012858) ||
                baseException.HResult.Equals(-2147012859)) //expired certificate
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when the exception itself has status TrustFailure, or when its direct inner
        /// exception has TrustFailure or SecureChannelFailure. SecureChannelFailure on the outer
        /// exception is not checked.
        /// </summary>
        private bool IsCertificateException(System.Exception exception)
        {
            var webException = exception as WebException;

            if (HasStatus(webException, "TrustFailure"))
            {
                return true;
            }

            webException = exception.InnerException as WebException;

            return HasStatus(webException, "TrustFailure") || HasStatus(webException, "SecureChannelFailure");
        }

        /// <summary>
        /// A null exception or null status gives false; the status is compared by its enum name.
        /// </summary>
        private bool HasStatus(WebException webException, string status)
        {
            var webExceptionStatus = webException?.Status;
            return ((webExceptionStatus)?.ToString())?.Equals(status) ?? false;
        }

        /// <summary>
        /// Only POST and PUT get a body, streamed from the request's EntityStream; other methods
        /// send no content.
        /// </summary>
        private static HttpRequestMessage CreateRequestMessage(string url, HttpRequest request)
        {
            var requestMessage = new HttpRequestMessage(request.Method, new Uri(url));

            if (request.Method == HttpMethod.Post || request.Method == HttpMethod.Put)
            {
                requestMessage.Content = new StreamContent(request.EntityStream);
            }

            AddHeaders(request, requestMessage);
            return requestMessage;
        }

        private static void AddHeaders(HttpRequest request, HttpRequestMessage requestMessage)
        {
            // Headers with a null or empty value are skipped.
            foreach (var header in request.Headers.Where(x => !string.IsNullOrEmpty(x.Value)))
            {
                // Content headers go on the content object. When there is no content, they fall
                // through to the request headers instead.
                if (IsContentHeader(header) && requestMessage.Content != null)
                {
                    requestMessage.Content.Headers.Add(header.Key, header.Value);
                }
                else
                {
                    // Values are added without parsing, and the boolean result is ignored, so a
                    // refused header is dropped silently.
                    requestMessage.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
        }

        /// <summary>
        /// Classifies a header by name, ignoring case: any name starting with Content, plus Allow,
        /// Expires and Last-Modified.
        /// </summary>
        private static bool IsContentHeader(KeyValuePair<string, string> header)
        {
            string name = header.Key;
            return name.StartsWith("Content", StringComparison.OrdinalIgnoreCase) ||
                   name.Equals("Allow", StringComparison.OrdinalIgnoreCase) ||
                   name.Equals("Expires", StringComparison.OrdinalIgnoreCase) ||
                   name.Equals("Last-Modified", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Sends the message and throws the exception built by BackendExceptionWrapper for any
        /// non-success status. On success it returns an HttpResponse holding either the body
        /// stream, or no stream once the body has been written to the output file.
        /// </summary>
        private static async Task<HttpResponse> GetResponse(HttpRequest request, CancellationToken? cancellationToken,
            HttpClient client, HttpRequestMessage requestMessage)
        {
            bool saveContentToFile = request.OutputFile != null;
            // For downloads, sending completes as soon as the headers arrive, so the body is
            // streamed to the file rather than buffered in memory first.
            var readStreamHint = saveContentToFile ? HttpCompletionOption.ResponseHeadersRead : HttpCompletionOption.ResponseContentRead;
            HttpResponseMessage response;
            // A null token uses the overload without cancellation.
            if (cancellationToken != null)
            {
                response = await client.SendAsync(requestMessage, readStreamHint, cancellationToken.Value);
            }
            else
            {
                response = await client.SendAsync(requestMessage, readStreamHint);
            }

            if (!response.IsSuccessStatusCode)
            {
                throw await BackendExceptionWrapper.CreateNotSuccessException(response);
            }

            HttpResponse result;
            if (saveContentToFile)
            {
                result = new HttpResponse(response.StatusCode, null);
                await SaveContentToFile(request, response, cancellationToken);
            }
            else
            {
                result = new HttpResponse(response.StatusCode, await response.Content.ReadAsStreamAsync());
            }

            ProcessHeaders(response, result);
            return result;
        }

        /// <summary>
        /// Copies the message headers first and the content headers second, so on a duplicate name
        /// the content header wins. ContentType gets only the media type, e.g. "application/json"
        /// from "application/json; charset=utf-8".
        /// </summary>
        private static void ProcessHeaders(HttpResponseMessage response, HttpResponse result)
        {
            ProcessHeaders(response.Headers, result);
            ProcessHeaders(response.Content?.Headers, result);

            if (response.Content?.Headers != null)
            {
                result.ContentType = response.Content.Headers.ContentType?.MediaType;

                // Content-Length is taken from the typed property only when neither header pass
                // has already supplied it.
                if (!result.Headers.ContainsKey("Content-Length"))
                {
                    if (response.Content.Headers.ContentLength.HasValue)
                    {
                        result.Headers["Content-Length"] = response.Content.Headers.ContentLength.ToString();
                    }
                }
            }
        }

        private static void ProcessHeaders(HttpHeaders headers, HttpResponse result)
        {
            if (headers == null)
            {
                return;
            }

            foreach (var responseHeader in headers)
            {
                // Only the first value of a multi-valued header is kept, e.g. of two Set-Cookie
                // entries only the first survives; a later header with the same key overwrites an
                // earlier one.
                var value = responseHeader.Value?.FirstOrDefault();

                if (value != null)
                {
                    result.Headers[responseHeader.Key] = value;
                }
            }
        }

        /// <summary>
        /// Streams the body into the request's output file, honouring the token, and then records
        /// the media type and charset. Both are null when the response declares no content type.
        /// </summary>
        private static async Task SaveContentToFile(HttpRequest request, HttpResponseMessage response,
            CancellationToken? cancellationToken)
        {
            var outputFile = request.OutputFile;

            using (var downloadStream = await response.Content.ReadAsStreamAsync())
            {
                await outputFile.WriteStreamAsync(downloadStream, cancellationToken);
            }

            outputFile.ContentType = new ContentType(response.Content.Headers.ContentType?.MediaType, response.Content.Headers.ContentType?.CharSet);
        }

        /// <summary>
        /// Checks only the prefix, ignoring case, so "https" without "://" is enough here, unlike
        /// the check in ExecuteRequest.
        /// </summary>
        private bool IsUrlWithSsl(string url) => 
            !string.IsNullOrEmpty(url) && url.StartsWith("https", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Any URL containing checklogin, compared case-sensitively, counts as a login call.
        /// </summary>
        private bool IsLogin(string url) => 
            !string.IsNullOrEmpty(url) && url.Contains("checklogin");

        private bool IsLoginWithSsl(string url) => 
            !string.IsNullOrEmpty(url) && IsUrlWithSsl(url) && IsLogin(url);

        /// <summary>
        /// Logs the HTTP method, URL and elapsed milliseconds at warning level.
        /// </summary>
        private void LogLongRunningCall(string url, long msecs,
                                                HttpRequest httpRequest)
        {
            Logger.Warn($"Long running call: It took {msecs} ms to {httpRequest.Method.Method} \"{url}\"");
        }
    }
}
