// The message handler of ModernHttpClient, written here over HttpClientHandler (the native
// OkHttp/NSURLSession transports are not available): timeout, no-cache requests, trusted
// certificates for custom verification and the certificate error details the callers read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        private readonly bool _customSslVerification;
        private readonly bool _handleCertificateErrors;

        /// <summary>
        /// Each request is cancelled when it has not finished within this time.
        /// </summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(100);

        /// <summary>
        /// When set, every request asks the server and proxies for a fresh answer.
        /// </summary>
        public bool DisableCaching { get; set; }

        /// <summary>
        /// Raw (DER) data of the certificates that custom verification accepts besides the ones
        /// the platform trusts.
        /// </summary>
        public List<byte[]> GetTrustedCertificates { get; } = new List<byte[]>();

        /// <summary>
        /// The transport client below this handler; over HttpClientHandler that is the handler
        /// itself.
        /// </summary>
        public object GetClientHandler => this;

        /// <summary>
        /// Expiry date of the last server certificate that had expired (only recorded when
        /// certificate errors are handled).
        /// </summary>
        public string CertificateExpiredDate { get; private set; }

        /// <summary>
        /// "name on certificate,host name" of the last certificate that did not match its host
        /// (only recorded when certificate errors are handled).
        /// </summary>
        public string CertificateInvalidHostname { get; private set; }

        public NativeMessageHandler(bool throwOnCaptiveNetwork, bool customSSLVerification, bool handleCertificateErrors = false, CookieContainer cookieContainer = null)
        {
            _customSslVerification = customSSLVerification;
            _handleCertificateErrors = handleCertificateErrors;

            if (cookieContainer != null)
            {
                CookieContainer = cookieContainer;
            }

            ServerCertificateCustomValidationCallback = ValidateServerCertificate;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (DisableCaching)
            {
                request.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoCache = true, NoStore = true };
            }

            using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                timeoutSource.CancelAfter(Timeout);
                try
                {
                    return await base.SendAsync(request, timeoutSource.Token);
                }
                catch (HttpRequestException exception) when (IsCertificateRejection(exception))
                {
                    if (_customSslVerification)
                    {
                        throw new SSLSelfSignedCertificateNotValidException("The server certificate of " + request.RequestUri.Host + " is not trusted", exception);
                    }

                    throw new SSLNotTrustedException(request.RequestUri);
                }
            }
        }

        private bool ValidateServerCertificate(HttpRequestMessage request, X509Certificate2 certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (_handleCertificateErrors && certificate != null)
            {
                RecordCertificateErrors(request, certificate, sslPolicyErrors);
            }

            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }

            // Custom verification also accepts a certificate the user trusted before.
            return _customSslVerification && certificate != null
                   && GetTrustedCertificates.Any(trustedCertificate => trustedCertificate.SequenceEqual(certificate.RawData));
        }

        private void RecordCertificateErrors(HttpRequestMessage request, X509Certificate2 certificate, SslPolicyErrors sslPolicyErrors)
        {
            if (certificate.NotAfter < DateTime.Now)
            {
                CertificateExpiredDate = certificate.NotAfter.ToString();
            }

            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
            {
                CertificateInvalidHostname = certificate.GetNameInfo(X509NameType.SimpleName, false) + "," + request.RequestUri.Host;
            }
        }

        private static bool IsCertificateRejection(Exception exception)
        {
            for (var inner = exception.InnerException; inner != null; inner = inner.InnerException)
            {
                if (inner is AuthenticationException)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
