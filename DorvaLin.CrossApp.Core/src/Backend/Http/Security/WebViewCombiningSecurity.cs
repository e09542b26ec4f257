/*
 * Combines several web view security policies into one by asking them in constructor order and
 * taking the first answer that decides something. Every query walks the same array front to back.
 * It stops at the first instance that returns an action other than None, or at the first Try
 * method that returns true. If no instance decides, the result is None, or false with a null
 * output, so argument order sets priority.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Cryptography;
using DorvaLin.Core.Framework.Common.Web.Security;
using LorleRix.Backend.Http.ServerCertificates;

namespace DorvaLin.CrossApp.Core.Backend.Http.Security
{
    public class WebViewCombiningSecurity : IWebViewSecurity
    {
        /// <summary>
        /// Kept as passed in. An empty array makes every method fall through to None or false.
        /// </summary>
        private readonly IWebViewSecurity[] _instances;
        public WebViewCombiningSecurity(params IWebViewSecurity[] instances)
        {
            _instances = instances;
        }

        /// <summary>
        /// Example: if the first instance returns None for the host and the second returns a
        /// non-None action, that action is returned and later instances are never asked.
        /// </summary>
        public WebViewSecurityAction GetActionForHost(string host, int port)
        {
            foreach (var instance in _instances)
            {
                var action = instance.GetActionForHost(host, port);
                if (action != WebViewSecurityAction.None)
                    return action;
            }
            return WebViewSecurityAction.None;
        }

        public WebViewSecurityAction GetActionForCertificate(string host, int port, byte[] serverCertificateHash)
        {
            foreach (var instance in _instances)
            {
                var action = instance.GetActionForCertificate(host, port,serverCertificateHash);
                if (action != WebViewSecurityAction.None)
                    return action;
            }
            return WebViewSecurityAction.None;
        }

        public WebViewSecurityAction GetActionForCertificate(string host, int port, ServerCertificate serverCertificate)
        {
            foreach (var instance in _instances)
            {
                var action = instance.GetActionForCertificate(host, port, serverCertificate);
                if (action != WebViewSecurityAction.None)
                    return action;
            }
            return WebViewSecurityAction.None;
        }

        /// <summary>
        /// Each instance is awaited in turn, so a later instance's approval request starts only
        /// after every earlier one has returned None.
        /// </summary>
        public async Task<WebViewSecurityAction> RequestApprovalAsync(string host, int port, ServerCertificate serverCertificate)
        {
            foreach (var instance in _instances)
            {
                var action = await instance.RequestApprovalAsync(host, port, serverCertificate);
                if (action != WebViewSecurityAction.None)
                    return action;
            }
            return WebViewSecurityAction.None;
        }

        /// <summary>
        /// The out value comes from the first instance that returns true. Each failing call still
        /// assigns it, so it is reset to null when no instance succeeds.
        /// </summary>
        public bool TryGetClientCertificate(string host, int? port, out ICrossCertificateWithPrivateKey clientCertificate)
        {
            foreach (var instance in _instances)
            {
                if (instance.TryGetClientCertificate(host, port, out clientCertificate))
                    return true;
            }

            clientCertificate = null;
            return false;
        }

        public bool TryGetCredentials(string host, int? port, out WebCredentials credentials)
        {
            foreach (var instance in _instances)
            {
                if (instance.TryGetCredentials(host, port, out credentials))
                    return true;
            }

            credentials = null;
            return false;
        }
    }
}
