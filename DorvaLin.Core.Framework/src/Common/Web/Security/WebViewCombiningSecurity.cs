/*
 * Chains several web view security policies and asks them in the order they were given. The first
 * policy that returns something other than Default decides, and Default comes back only when every
 * policy defers. Client certificate and credential lookups likewise take the first policy that
 * succeeds. Earlier instances therefore take precedence; WebViewSecurityProvider uses this to put
 * session-specific policy ahead of the default.
 */
namespace DorvaLin.Core.Framework.Common.Web.Security
{
    using System.Threading.Tasks;
    using LorleRix.Backend.Http.ServerCertificates;
    using DorvaLin.Core.Framework.Common.Cryptography;

    internal class WebViewCombiningSecurity : IWebViewSecurity
    {
        /// <summary>
        /// Stored exactly as passed to the constructor. With an empty array, every decision is
        /// Default and every lookup fails.
        /// </summary>
        private readonly IWebViewSecurity[] _instances;

        public WebViewCombiningSecurity(params IWebViewSecurity[] instances)
        {
            _instances = instances;
        }

        /// <summary>
        /// Example: if the first policy returns Default and the second returns Deny, the result is
        /// Deny and any third policy is never asked.
        /// </summary>
        public WebViewSecurityAction GetActionForHost(string host, int port)
        {
            foreach (IWebViewSecurity security in _instances)
            {
                WebViewSecurityAction action = security.GetActionForHost(host, port);
                if (action != WebViewSecurityAction.Default)
                {
                    return action;
                }
            }

            return WebViewSecurityAction.Default;
        }

        public WebViewSecurityAction GetActionForCertificate(string host, int port, byte[] serverCertificateHash)
        {
            foreach (IWebViewSecurity security in _instances)
            {
                WebViewSecurityAction action =
                    security.GetActionForCertificate(host, port, serverCertificateHash);

                if (action != WebViewSecurityAction.Default)
                {
                    return action;
                }
            }

            return WebViewSecurityAction.Default;
        }

        /// <summary>
        /// Each policy receives the full certificate object, so each does its own hash conversion,
        /// as WebViewClientSecurity does.
        /// </summary>
        public WebViewSecurityAction GetActionForCertificate(string host, int port, ServerCertificate serverCertificate)
        {
            foreach (IWebViewSecurity security in _instances)
            {
                WebViewSecurityAction action =
                    security.GetActionForCertificate(host, port, serverCertificate);
                if (action != WebViewSecurityAction.Default)
                {
                    return action;
                }
            }

            return WebViewSecurityAction.Default;
        }

        /// <summary>
        /// Policies are awaited one after another, so a later policy is not asked at all once an
        /// earlier one has answered.
        /// </summary>
        public async Task<WebViewSecurityAction> RequestApprovalAsync(string host, int port, ServerCertificate serverCertificate)
        {
            foreach (IWebViewSecurity security in _instances)
            {
                WebViewSecurityAction action = await security.RequestApprovalAsync(host, port, serverCertificate);
                if (action != WebViewSecurityAction.Default)
                {
                    return action;
                }
            }

            return WebViewSecurityAction.Default;
        }

        public bool TryGetClientCertificate(string host, int? port, out ICrossCertificateWithPrivateKey clientCertificate)
        {
            foreach (IWebViewSecurity security in _instances)
            {
                if (security.TryGetClientCertificate(host, port, out clientCertificate))
                {
                    return true;
                }
            }

            // Needed because an empty array never assigns the out parameter inside the loop.
            clientCertificate = null;
            return false;
        }

        public bool TryGetCredentials(string host, int? port, out WebCredentials credentials)
        {
            foreach (IWebViewSecurity security in _instances)
            {
                if (security.TryGetCredentials(host, port, out credentials))
                {
                    return true;
                }
            }

            // Needed for the same reason as in TryGetClientCertificate: with no instances the loop
            // assigns nothing.
            credentials = null;
            return false;
        }
    }
}
