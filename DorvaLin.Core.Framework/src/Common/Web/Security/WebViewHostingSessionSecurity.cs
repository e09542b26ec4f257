/*
 * Web view security policy for a hosting session. A server certificate is allowed only when the
 * session's client security verifies its hash. Local hosts are denied when approval is requested,
 * and all other decisions fall back to Default. Client certificate and credential lookups are
 * passed on unchanged to the same client security object.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Cryptography;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using LorleRix.Backend.Http.ServerCertificates;

namespace DorvaLin.Core.Framework.Common.Web.Security {
    public class WebViewHostingSessionSecurity : IWebViewSecurity {
        /// <summary>
        /// Matched ignoring case, and only as bare host strings, so a bracketed [::1] does not
        /// match.
        /// </summary>
        private static readonly ISet<string> LocalHosts = new HashSet<string>(new[] {
            "localhost", "127.0.0.1", "::1",
        }, System.StringComparer.OrdinalIgnoreCase);

        private readonly IWebClientSecurity _webSecurity;

        public WebViewHostingSessionSecurity(IWebHostingSession hostingSession) {
            // The session's ClientSecurity is read once here, so a later replacement on the
            // session is not seen.
            _webSecurity = hostingSession.ClientSecurity;
        }

        public WebViewSecurityAction GetActionForHost(string host, int port) => WebViewSecurityAction.Default;

        public WebViewSecurityAction GetActionForCertificate(string host, int port, ServerCertificate serverCertificate)
            => GetActionForCertificate(host, port, ((System.Security.Cryptography.X509Certificates.X509Certificate)serverCertificate.Certificate).GetCertHash());

        public WebViewSecurityAction GetActionForCertificate(string host, int port, byte[] serverCertificateHash)
            => _webSecurity.VerifyServerCertificate(serverCertificateHash) ? WebViewSecurityAction.Allow : WebViewSecurityAction.Default;

        public Task<WebViewSecurityAction> RequestApprovalAsync(string host, int port, ServerCertificate serverCertificate)
            => Task.FromResult(host != null && LocalHosts.Contains(host)
                ? WebViewSecurityAction.Deny
                : WebViewSecurityAction.Default);

        public bool TryGetClientCertificate(string host, int? port, out ICrossCertificateWithPrivateKey clientCertificate) =>
            _webSecurity.TryGetClientCertificate(host, port, out clientCertificate);

        public bool TryGetCredentials(string host, int? port, out WebCredentials credentials) =>
            _webSecurity.TryGetCredentials(host, port, out credentials);
    }
}
