/*
 * Bridges HttpClient requests to OkHttp on Android. SendAsync turns an HttpRequestMessage into an
 * OkHttp request, runs the blocking call on a worker thread, turns the OkHttp response back into
 * an HttpResponseMessage, and maps Java SSL and I/O failures to the app's HTTP exception types.
 * When the custom server trust changes, a TLS context and hostname verifier built from that
 * configuration are installed on the client. Both are cached statically and rebuilt only when a
 * different configuration arrives. The trust manager and verifier let a failure through when the
 * configuration lists its issue as ignored, some checks also requiring the leaf certificate's
 * SHA-1 thumbprint to equal the configured trusted thumbprint.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Net;
using Android.OS;
using Android.Runtime;
using VelreRa.Extensions;
using VelreRa.Logging;
using Java.Interop;
using Javax.Net.Ssl;
using Square.OkHttp;
using Square.OkIO;
using System;
using Java.Security;
using Java.Security.Cert;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Android.NativeHelpers;
using DorvaLin.CrossApp.Core.Backend.Http.Client;
using LorleRix.Backend.Http.Exceptions;
using LorleRix.Backend.Http.ServerCertificates;
using String = System.String;
using X509Certificate = Java.Security.Cert.X509Certificate;

namespace DorvaLin.Android.Core.Platform.Http
{
    public sealed class OkHttpClientHandler : NativeHttpClientHandler
    {
        private static readonly ILogger Logger = LogManager.Get<OkHttpClientHandler>();

        /// <summary>
        /// Static, so every handler instance, trust manager and verifier shares one cache, and each
        /// distinct encoded certificate is hashed once per process.
        /// </summary>
        private static readonly CertificateThumbprintCache ThumbprintCache = new CertificateThumbprintCache();

        /// <summary>
        /// The configuration the three cached fields were built from; GetServerTrustInstances
        /// compares against it to decide whether to rebuild.
        /// </summary>
        private static ServerTrustConfiguration _cachedServerTrustConfiguration;
        private static SSLContext _cachedSslContext;
        private static IHostnameVerifier _cachedHostnameVerifier;

        /// <summary>
        /// One OkHttp client per handler; SendAsync rewrites its timeouts and redirect flags before
        /// every call, and OnCustomServerTrustChanged swaps its TLS settings.
        /// </summary>
        private readonly OkHttpClient _client = new OkHttpClient();

        /// <summary>
        /// Built once in the constructor and applied to each request while DisableCaching is set.
        /// </summary>
        private readonly CacheControl _noCacheCacheControl;

        /// <summary>
        /// Separator used to join a request header's multiple values into one line; User-Agent
        /// product tokens are joined with a space, and any name not listed gets a comma from
        /// GetHeaderSeparator.
        /// </summary>
        private readonly Dictionary<string, string> _headerSeparators = new Dictionary<string, string>
        {
            {"User-Agent", " "}
        };

        public OkHttpClientHandler()
        {
            // Only HTTP/1.1 is offered, so HTTP/2 is never negotiated.
            _client.SetProtocols(new List<Protocol> { Protocol.Http11 });

            _noCacheCacheControl = new CacheControl.Builder().NoCache().Build();
        }

        /// <summary>
        /// Runs after CustomServerTrust changes. A null SSL context or verifier leaves the client's
        /// current one in place, so a null configuration changes nothing on the client.
        /// </summary>
        protected override void OnCustomServerTrustChanged()
        {
            base.OnCustomServerTrustChanged();

            var (sslContext, hostnameVerifier) = GetServerTrustInstances(CustomServerTrust);

            if (sslContext != null)
                _client.SetSslSocketFactory(sslContext.SocketFactory);

            if (hostnameVerifier != null)
                _client.SetHostnameVerifier(hostnameVerifier);
        }

        private static (SSLContext SslContext, IHostnameVerifier HostnameVerifier) GetServerTrustInstances(
            ServerTrustConfiguration serverTrustConfiguration)
        {
            if (serverTrustConfiguration == null)
                return (null, null);

            // Compared with the type's != operator; passing the same configuration again reuses
            // the earlier context and verifier instead of building new ones.
            if (serverTrustConfiguration != _cachedServerTrustConfiguration)
            {
                _cachedServerTrustConfiguration = serverTrustConfiguration;

                _cachedSslContext = CreateSslContext(serverTrustConfiguration);
                _cachedHostnameVerifier = new CustomHostnameVerifier(serverTrustConfiguration);
            }

            return (_cachedSslContext, _cachedHostnameVerifier);
        }

        /// <summary>
        /// Wraps the platform's default X509 trust manager in CustomServerTrustManager. Returns
        /// null when no trust manager can be obtained, which makes OnCustomServerTrustChanged keep
        /// the existing socket factory.
        /// </summary>
        private static SSLContext CreateSslContext(ServerTrustConfiguration serverTrustConfiguration)
        {
            var sslContext = SSLContext.GetInstance("TLS");

            var trustManagerFactory = TrustManagerFactory.GetInstance(TrustManagerFactory.DefaultAlgorithm);
            // Init with a null KeyStore loads the system's default trusted roots.
            trustManagerFactory?.Init((KeyStore) null);

            var x509TrustManager =
                trustManagerFactory?.GetTrustManagers()?.FirstOrDefault()?.JavaCast<IX509TrustManager>();

            if (x509TrustManager == null)
                return null;

            var serverTrustManager = new CustomServerTrustManager(x509TrustManager, serverTrustConfiguration);

            // No key managers are supplied, so no client certificate is offered; the null random
            // source selects the default.
            sslContext?.Init(null, new ITrustManager[] {serverTrustManager}, null);

            return sslContext;
        }

        /// <summary>
        /// For example "User-Agent" yields " " and "Accept" yields ","; the lookup uses the
        /// dictionary's default, case-sensitive comparer.
        /// </summary>
        private string GetHeaderSeparator(string name)
        {
            if (_headerSeparators.ContainsKey(name))
                return _headerSeparators[name];

            return ",";
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            // The fraction is dropped, e.g. 2.9 seconds becomes 2, and the same value is used for
            // connect, write and read.
            var timeout = (long)Timeout.TotalSeconds;

            _client.SetConnectTimeout(timeout, Java.Util.Concurrent.TimeUnit.Seconds);
            _client.SetWriteTimeout(timeout, Java.Util.Concurrent.TimeUnit.Seconds);
            _client.SetReadTimeout(timeout, Java.Util.Concurrent.TimeUnit.Seconds);

            _client.FollowRedirects = AllowAutoRedirect;
            _client.SetFollowSslRedirects(AllowAutoRedirect);

            // HttpRequestUrl keeps scheme, host, port, path and query, so any fragment and user
            // info are not sent.
            var uri = request.RequestUri.GetComponents(UriComponents.HttpRequestUrl, UriFormat.UriEscaped);
            var javaUrl = new Java.Net.URL(uri);

            StreamRequestBody requestBody = null;

            if (request.Content != null)
            {
                // Fallback media type when the content declares no Content-Type.
                var contentType = "text/plain";

                if (request.Content.Headers.ContentType != null)
                    contentType = string.Join(" ", request.Content.Headers.GetValues("Content-Type"));

                // The stream is read lazily by OkHttp; StreamRequestBody rewinds it when seekable,
                // so a repeated write starts from the beginning.
                var contentStream = await request.Content.ReadAsStreamAsync().ConfigureAwait(false);

                if (contentStream != null)
                    requestBody = new StreamRequestBody(contentStream, MediaType.Parse(contentType));
            }

            var okRequestBuilder = new Request.Builder()
                .Method(request.Method.Method.ToUpperInvariant(), requestBody)
                .Url(javaUrl);

            if (DisableCaching)
                okRequestBuilder.CacheControl(_noCacheCacheControl);

            // Content headers such as Content-Type and Content-Length are sent together with the
            // request headers, each name added once with its values joined.
            var requestHeaders =
                request.Headers.Union(request.Content?.Headers ?? Enumerable.Empty<KeyValuePair<string, IEnumerable<string>>>());

            foreach (var header in requestHeaders)
                okRequestBuilder.AddHeader(header.Key, string.Join(GetHeaderSeparator(header.Key), header.Value));

            // Last cancellation check before the call exists; from here on cancellation goes
            // through the registration below.
            cancellationToken.ThrowIfCancellationRequested();

            var okRequest = okRequestBuilder.Build();
            
            var call = _client.NewCall(okRequest);

            CancellationTokenRegistration cancellationRegistration = default(CancellationTokenRegistration);
            // Cancel is pushed to the thread pool so the thread that cancels the token does not
            // run OkHttp work, and its failures are swallowed. A cancelled call makes Execute
            // throw an IOException, which the IOException handler turns into
            // OperationCanceledException.
            cancellationRegistration = cancellationToken.Register(() =>
            {
                Task.Run(() =>
                {
                    try
                    {
                        call.Cancel();
                    }
                    catch { }
                }).ConfigureAwait(false);
            });

            try
            {
                Response resp = null;

                // Execute blocks until headers arrive, so it runs on a pool thread to keep the
                // caller's thread free.
                await Task.Run(() => resp = call.Execute()).ConfigureAwait(false);

				var body = resp.Body();

				cancellationToken.ThrowIfCancellationRequested();

				// OkHttp's numeric status is cast straight to HttpStatusCode, so codes without a
				// named member are kept as numbers.
				var responseMessage =
                    new HttpResponseMessage((HttpStatusCode)resp.Code())
                    {
                        RequestMessage = request,
                        ReasonPhrase = resp.Message()
                    };

                // A missing body becomes empty content, so Content is never null for callers or
                // for the header loop below.
                if (body != null)
                    responseMessage.Content = new StreamContent(body.ByteStream());
                else
                    responseMessage.Content = new ByteArrayContent(new byte[0]);

                var responseHeaders = resp.Headers();

                // Each name is offered to both collections because the response holds general and
                // content headers together; TryAddWithoutValidation refuses a name that belongs to
                // the other collection, so each lands where it fits, with the single value
                // returned by Get.
                foreach (var headerName in responseHeaders.Names())
                {
                    responseMessage.Headers.TryAddWithoutValidation(headerName, responseHeaders.Get(headerName));
                    responseMessage.Content.Headers.TryAddWithoutValidation(headerName, responseHeaders.Get(headerName));
                }

                return responseMessage;
            }
            catch (SSLException sslException)
            {
                // Classifies the failure: a handshake error is matched by walking its cause chain
                // in the order expired, not yet valid, then path validation (unknown authority); a
                // peer-unverified error means the hostname verifier rejected the name.
                ServerCertificateTrustIssue? trustIssue = null;

                if (sslException is SSLHandshakeException)
                {
                    if (ContainsCause<CertificateExpiredException>(sslException))
                        trustIssue = ServerCertificateTrustIssue.Expired;
                    else if (ContainsCause<CertificateNotYetValidException>(sslException))
                        trustIssue = ServerCertificateTrustIssue.NotYetValid;
                    else if (ContainsCause<CertPathValidatorException>(sslException))
                        trustIssue = ServerCertificateTrustIssue.UnknownAuthority;
                }
                else if (sslException is SSLPeerUnverifiedException)
                {
                    trustIssue = ServerCertificateTrustIssue.NameMismatch;
                }

                if (trustIssue.HasValue)
                {
                    // When an issue was recognised, the loader is asked for the server
                    // certificate; if it returns one, the failure is rethrown as
                    // HttpRequestServerCertificateException carrying that certificate, otherwise
                    // as a plain HttpRequestSecurityException.
                    var ignoredIssues = CustomServerTrust?.IgnoredIssues ?? new ServerCertificateTrustIssue[0];

                    var serverCertificate =
                        await ServerCertificateLoader.GetCertificateAsync(request.RequestUri, trustIssue.Value,
                            ignoredIssues, false).ConfigureAwait(false);

                    if (serverCertificate != null)
                        throw new HttpRequestServerCertificateException(request.RequestUri, serverCertificate,
                            sslException);
                }
                
                throw new HttpRequestSecurityException(request.RequestUri, sslException);
            }
            catch (Java.IO.IOException ex)
            {
                // Checked first because cancelling the call surfaces as an IOException rather than
                // a .NET cancellation.
                if (cancellationToken.IsCancellationRequested)
                    throw new OperationCanceledException("Request cancelled.", ex);

                if (ex is Java.Net.SocketTimeoutException)
                    throw new HttpRequestTimeoutException(request.RequestUri, ex);
                
                // Recognised only by message prefix, compared without regard to case.
                if (!string.IsNullOrEmpty(ex.Message) && ex.Message.StartsWith("unexpected end of stream", StringComparison.OrdinalIgnoreCase))
                    throw new System.Net.Http.HttpRequestException($"Unexpected end of stream reached for \"{request.RequestUri}\".", ex);

                if (ex is Java.Net.MalformedURLException)
                    throw new System.Net.Http.HttpRequestException($"Malformed URI in \"{request.RequestUri}\".", ex);
                
                // The exact IOException type is included alongside these subclasses; other
                // IOException subclasses fall through to the generic error below.
                if (ex is Java.Net.UnknownHostException || ex is Java.Net.NoRouteToHostException || ex is Java.Net.ConnectException || ex is Java.Net.SocketException || ex.GetType() == typeof(Java.IO.IOException))
                {
                    // Loopback targets skip the connectivity check. For example, an
                    // UnknownHostException while no network is connected gives
                    // HttpRequestNoConnectionException; with a connection it gives "Failed
                    // resolving host."
                    if (!request.RequestUri.IsLoopback && !IsConnectedToNetwork())
                        throw new HttpRequestNoConnectionException(request.RequestUri, ex);

                    var message = ex is Java.Net.NoRouteToHostException || ex is Java.Net.UnknownHostException
                        ? "Failed resolving host."
                        : "Cannot connect to host.";

                    throw new HttpRequestConnectionException(request.RequestUri, message, ex);
                }
                
                throw new System.Net.Http.HttpRequestException($"Native exception thrown for \"{request.RequestUri}\".", ex);
            }
            catch (Java.Net.URISyntaxException ex)
            {
                throw new System.Net.Http.HttpRequestException($"Invalid URI syntax in \"{request.RequestUri}\".", ex);
            }
            catch (Exception ex)
            {
                throw new System.Net.Http.HttpRequestException($"Unexpected error thrown for \"{request.RequestUri}\".", ex);
            }
            finally
            {
                // Closes the request stream and drops the cancellation callback whether the call
                // succeeded or failed; errors here are swallowed so they never replace the result
                // or the exception already thrown.
                try
                {
                    requestBody?.Close();

                    await cancellationRegistration.DisposeAsync().ConfigureAwait(false);
                }
                catch { }
            }
        }

        /// <summary>
        /// True when any network the connectivity service reports is connected; null entries in the
        /// list are skipped.
        /// </summary>
        private bool IsConnectedToNetwork()
        {
            var connectivityManager =
                Application.Context.GetSystemService(Context.ConnectivityService).JavaCast<ConnectivityManager>();

            var networkInfos = connectivityManager.GetAllNetworkInfo();

            return networkInfos.Any(networkInfo => networkInfo != null && networkInfo.IsConnected);
        }

        /// <summary>
        /// Starts at the exception itself, so a match on the top-level exception counts as well as
        /// one on any nested cause.
        /// </summary>
        private bool ContainsCause<TThrowable>(Java.Lang.Throwable throwable)
            where TThrowable : Java.Lang.Throwable
        {
            for (var t = throwable; t != null; t = t.Cause)
            {
                if (t is TThrowable)
                    return true;
            }

            return false;
        }

        #region Helpers

        /// <summary>
        /// OkHttp request body that streams from a .NET stream and remembers its media type;
        /// SendAsync closes it once the call is done.
        /// </summary>
        private class StreamRequestBody : SafeRequestBody
        {
            private Stream _stream;
            private readonly MediaType _mediaType;

            public StreamRequestBody(Stream stream, MediaType mediaType)
            {
                _stream = stream;
                _mediaType = mediaType;
            }

            public override long ContentLength()
            {
                // Reports 0 once the body has been closed, and -1 (unknown) when the stream cannot seek.
                if (_stream == null)
                    return 0;

                return _stream.CanSeek ? _stream.Length : -1;
            }

            public override MediaType ContentType()
            {
                return _mediaType;
            }

            /// <summary>
            /// After Close an empty source is returned. A seekable stream is rewound so every
            /// source starts at the first byte; a failed seek is ignored and the source starts from
            /// the current position.
            /// </summary>
            protected override ISource CreateSource()
            {
                if (_stream == null)
                    return OkIO.Source(Stream.Null);

                try
                {
                    if (_stream.CanSeek && _stream.Position > 0)
                        _stream.Seek(0, SeekOrigin.Begin);
                }
                catch
                {
                }

                return OkIO.Source(_stream);
            }

            /// <summary>
            /// Clearing the field makes ContentLength report 0 and CreateSource return an empty
            /// source afterwards.
            /// </summary>
            public void Close()
            {
                try
                {
                    _stream.Close();
                    _stream = null;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Maps a certificate's DER encoding, as Base64, to its SHA-1 thumbprint in uppercase hex
        /// without dashes, e.g. digest bytes 0A 1B give "0A1B". Returns an empty string when the
        /// certificate has no encoding. The concurrent dictionary lets TLS threads share it; two
        /// threads hashing the same certificate simply store the same value.
        /// </summary>
        private class CertificateThumbprintCache
        {
            public string GetThumbrint(X509Certificate certificate)
            {
                var certificateEncoded = certificate.GetEncoded();

                if (certificateEncoded == null)
                    return String.Empty;

                var cacheKey = Convert.ToBase64String(certificateEncoded);

                if (_encodedCertificateToThumbprintCache.TryGetValue(cacheKey, out var cachedThumbprint))
                    return cachedThumbprint;

                string thumbprint;

                thumbprint = BitConverter.ToString(Java.Security.MessageDigest.GetInstance("SHA-1").Digest(certificateEncoded)).Replace("-", "");
                
                _encodedCertificateToThumbprintCache[cacheKey] = thumbprint;

                return thumbprint;
            }
            
            private readonly ConcurrentDictionary<string, string> _encodedCertificateToThumbprintCache = new ConcurrentDictionary<string, string>();
        }

        /// <summary>
        /// Trust manager for the custom configuration: when the default manager rejects a server
        /// chain, it returns null if the failure is covered by ignored issues and a
        /// CertificateException otherwise.
        /// </summary>
        private class CustomServerTrustManager : SafeX509TrustManager
        {
            private readonly ServerTrustConfiguration _serverTrustConfiguration;

            public CustomServerTrustManager(IX509TrustManager defaultTrustManager,
                ServerTrustConfiguration serverTrustConfiguration) : base(defaultTrustManager)
            {
                _serverTrustConfiguration = serverTrustConfiguration;
            }

            protected override CertificateException HandleFailedClientTrust(Java.Lang.Exception exception,
                X509Certificate[] chain, string authType)
            {
                // Client-side failures are never relaxed; any non-certificate exception is wrapped
                // so the caller always gets a CertificateException.
                return exception as CertificateException ?? new CertificateException(exception);
            }

            protected override CertificateException HandleFailedServerTrust(Java.Lang.Exception trustException,
                X509Certificate[] chain, string authType)
            {
                try
                {
                    // A .NET exception while resolving becomes a CertificateException whose cause
                    // is the original trust error, so the handshake still fails.
                    return ResolveServerTrustException(trustException, chain);
                }
                catch (Exception ex)
                {
                    return new CertificateException(ex.Message, trustException);
                }
            }

            private CertificateException ResolveServerTrustException(Java.Lang.Exception exception,
                X509Certificate[] chain)
            {
                // Path-validation failures: an expired or not-yet-valid cause is accepted when
                // that issue is ignored; anything else is accepted only when UnknownAuthority is
                // ignored and the leaf's thumbprint equals the trusted thumbprint. For example, an
                // untrusted root with UnknownAuthority ignored but a different thumbprint is still
                // rejected.
                if (exception is CertPathValidatorException cpvException)
                {
                    if (cpvException.Cause is CertificateExpiredException &&
                        IsIssueIgnored(ServerCertificateTrustIssue.Expired))
                        return null;

                    if (cpvException.Cause is CertificateNotYetValidException &&
                        IsIssueIgnored(ServerCertificateTrustIssue.NotYetValid))
                        return null;

                    if (IsIssueIgnored(ServerCertificateTrustIssue.UnknownAuthority) &&
                        chain != null && chain.Length > 0 && IsTrustedCertificate(chain[0]))
                        return null;

                    return new CertificateException(cpvException);
                }
                else if (exception is CertificateException ceException)
                {
                    if (chain.Length == 0)
                        return ceException;

                    var certificate = chain[0];

                    // Accepts only when all three hold: the unknown-authority issue is handled,
                    // the certificate is either not expired or Expired is ignored, and it is
                    // either already valid or NotYetValid is ignored.
                    if (IsIssueHandleable(ServerCertificateTrustIssue.UnknownAuthority,
                            IsTrustedCertificate) &&
                        IsIssueNotHandleable(ServerCertificateTrustIssue.Expired,
                            CertificateIsExpired) && IsIssueNotHandleable(
                            ServerCertificateTrustIssue.NotYetValid,
                            CertificateIsNotValidYet))
                        return null;

                    return ceException;

                    // Checks if a specific issue that was ignored can be handled (valid) using the given certificate.
                    // If the checkIssueHandleable returns {true} it means the issue is handled.
                    bool IsIssueHandleable(ServerCertificateTrustIssue issue, Func<X509Certificate, bool> checkIssueHandleable)
                    {
                        // Without a path-validation cause, the check passes only when the issue is
                        // ignored and the certificate is trusted.
                        if (!(ceException.Cause is CertPathValidatorException validatorException))
                            return IsIssueIgnored(issue) && checkIssueHandleable(certificate);

                        // When the nested cause is a validity error, only that issue's ignore flag
                        // decides and the trusted thumbprint is not consulted.
                        if (validatorException.Cause is CertificateExpiredException)
                            return IsIssueIgnored(ServerCertificateTrustIssue.Expired);

                        if (validatorException.Cause is CertificateNotYetValidException)
                            return IsIssueIgnored(ServerCertificateTrustIssue.NotYetValid);

                        return IsIssueIgnored(issue) && checkIssueHandleable(certificate);
                    }

                    // Checks if a specific issue that was ignored is ok. If the issue does not exist return {true} else
                    // if the specific issue exists, it means the issue is not handled and it should check if the issue
                    // was ignored.
                    bool IsIssueNotHandleable(ServerCertificateTrustIssue issue,
                        Func<X509Certificate, bool> checkIssueExists)
                    {
                        return IsIssueIgnored(issue) || !checkIssueExists(certificate);
                    }
                }
                else
                {
                    // Any other failure type is logged and rejected without consulting the ignored
                    // issues.
                    Logger.Error("Server certificate validation failed.", exception);

                    return new CertificateException(exception);
                }
            }

            private bool IsIssueIgnored(ServerCertificateTrustIssue issue) =>
                _serverTrustConfiguration.IgnoredIssues.Contains(issue);

            /// <summary>
            /// Case-insensitive, so a configured thumbprint in lowercase still matches the
            /// uppercase hex from the cache.
            /// </summary>
            private bool IsTrustedCertificate(X509Certificate certificate)
            {
                return string.Equals(ThumbprintCache.GetThumbrint(certificate),
                    _serverTrustConfiguration.TrustedThumbprint, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Compares against the current time; a missing NotAfter date counts as not expired.
            /// </summary>
            private bool CertificateIsExpired(X509Certificate certificate)
            {
                var notAfter = certificate.NotAfter;

                return notAfter != null && new Java.Util.Date().After(notAfter);
            }

            /// <summary>
            /// A missing NotBefore date counts as already valid.
            /// </summary>
            private bool CertificateIsNotValidYet(X509Certificate certificate)
            {
                var notBefore = certificate.NotBefore;

                return notBefore != null && new Java.Util.Date().Before(notBefore);
            }

            public override X509Certificate[] GetAcceptedIssuers()
            {
                return null;
            }
        }

        /// <summary>
        /// Hostname verifier for the custom configuration. Checks in order: an ignored NameMismatch
        /// accepts any host, then the platform's default verifier, then a managed check of the leaf
        /// certificate. Any exception is logged and the host is rejected.
        /// </summary>
        private class CustomHostnameVerifier : Java.Lang.Object, IHostnameVerifier
        {
            private readonly ServerTrustConfiguration _serverTrustConfiguration;

            private Dictionary<string, bool> _managedVerificationResults;

            public CustomHostnameVerifier(ServerTrustConfiguration serverTrustConfiguration)
            {
                _serverTrustConfiguration = serverTrustConfiguration;
            }

            public bool Verify(string hostname, ISSLSession session)
            {
                try
                {
                    if (_serverTrustConfiguration.IgnoredIssues.Contains(ServerCertificateTrustIssue.NameMismatch))
                        return true;

                    var defaultHostnameVerifier = HttpsURLConnection.DefaultHostnameVerifier;

                    if (defaultHostnameVerifier != null &&
                        defaultHostnameVerifier.Verify(hostname, session))
                        return true;

                    return VerifyManaged(hostname, session);
                }
                catch (Exception ex)
                {
                    Logger.Error("Failed verifying host name.", ex);

                    return false;
                }
            }

            /// <summary>
            /// Checks only the first peer certificate and rejects when there is none. Results are
            /// cached per verifier, keyed by thumbprint and hostname, e.g. "0A1B_example.org", so a
            /// repeat handshake with the same certificate and host reuses the answer. The
            /// dictionary is created on first use.
            /// </summary>
            private bool VerifyManaged(string hostname, ISSLSession session)
            {
                var peerCertificates = session.GetPeerCertificates();

                if (!(peerCertificates?.FirstOrDefault() is X509Certificate serverCertificate))
                    return false;

                var thumbprint = ThumbprintCache.GetThumbrint(serverCertificate);
                var cacheIdentifier = thumbprint + "_" + hostname;

                if (_managedVerificationResults != null &&
                    _managedVerificationResults.TryGetValue(cacheIdentifier, out var verificationResult))
                    return verificationResult;

                verificationResult =
                    ServerCertificateValidator.HasValidHostname(
                        new X509Certificate2(serverCertificate.GetEncoded()), hostname, false);

                if (_managedVerificationResults == null)
                    _managedVerificationResults = new Dictionary<string, bool>();

                _managedVerificationResults[cacheIdentifier] = verificationResult;

                return verificationResult;
            }
        }

        #endregion
    }
}
