/*
 * Adapts an IWebClientSecurity to the web view security interface. A certificate whose hash the
 * client security trusts is allowed. Anything else gets Default, so another policy can decide.
 * Approval requests for loopback host names are answered Deny. Client certificate and credential
 * lookups pass straight through to the client security.
 */
namespace DorvaLin.Core.Framework.Common.Web.Security
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using LorleRix.Backend.Http.ServerCertificates;
    using DorvaLin.Core.Framework.Common.Cryptography;

    internal class WebViewClientSecurity : IWebViewSecurity
    {
        private static readonly ISet<string> LocalHosts = new HashSet<string>(new[] { "localhost", "127.0.0.1", "::1" }, StringComparer.OrdinalIgnoreCase);

        private readonly IWebClientSecurity _clientSecurity;

        public WebViewClientSecurity(IWebClientSecurity clientSecurity)
        {
            _clientSecurity = clientSecurity;
        }

        /// <summary>
        /// Expresses no host-level opinion, which leaves the decision to any other policy combined
        /// with this one.
        /// </summary>
        public WebViewSecurityAction GetActionForHost(string host, int port)
        {
            return WebViewSecurityAction.Default;
        }

        /// <summary>
        /// Reduces the certificate to its hash and defers to the hash overload, so both overloads
        /// follow one trust rule.
        /// </summary>
        public WebViewSecurityAction GetActionForCertificate(string host, int port, ServerCertificate serverCertificate)
        {
            return GetActionForCertificate(host, port, serverCertificate.Certificate.GetCertHash());
        }

        public WebViewSecurityAction GetActionForCertificate(string host, int port, byte[] serverCertificateHash)
        {
            // An untrusted certificate yields Default rather than Deny, so a combined default
            // policy can still decide.
            if (!_clientSecurity.VerifyServerCertificate(serverCertificateHash))
            {
                return WebViewSecurityAction.Default;
            }

            return WebViewSecurityAction.Allow;
        }

        public Task<WebViewSecurityAction> RequestApprovalAsync(string host, int port, ServerCertificate serverCertificate)
        {
            // A null host falls through to Default instead of being looked up in the set.
            if (host != null && LocalHosts.Contains(host))
            {
                return Task.FromResult(WebViewSecurityAction.Deny);
            }

            return Task.FromResult(WebViewSecurityAction.Default);
        }

        public bool TryGetClientCertificate(string host, int? port, out ICrossCertificateWithPrivateKey clientCertificate)
        {
            return _clientSecurity.TryGetClientCertificate(host, port, out clientCertificate);
        }

        public bool TryGetCredentials(string host, int? port, out WebCredentials credentials)
        {
            return _clientSecurity.TryGetCredentials(host, port, out credentials);
        }
    }
}
