/*
 * Chooses the web view security for a hosting session. A session without client security gets the
 * optional default policy, which may itself be null. Any other session gets a
 * WebViewClientSecurity, placed ahead of the default policy when one exists. The result is cached
 * against the last client security instance and rebuilt only when a different instance arrives.
 */
namespace DorvaLin.Core.Framework.Common.Web.Security
{
    using DorvaLin.Core.Framework.Common.Web.Hosting;

    internal class WebViewSecurityProvider : IWebViewSecurityProvider
    {
        private readonly IWebViewDefaultSecurityProvider _webViewDefaultSecurityProvider;

        private IWebClientSecurity _knownHostingClientSecurity;
        private IWebViewSecurity _cachedHostingWebViewSecurity;

        /// <summary>
        /// Null when the provider was built without a default security provider.
        /// </summary>
        public IWebViewSecurity Default => _webViewDefaultSecurityProvider?.Default;

        public WebViewSecurityProvider(IWebViewDefaultSecurityProvider webViewDefaultSecurityProvider = null)
        {
            _webViewDefaultSecurityProvider = webViewDefaultSecurityProvider;
        }

        public IWebViewSecurity GetForHostingSession(IWebHostingSession hostingSession)
        {
            IWebClientSecurity clientSecurity = hostingSession?.ClientSecurity;
            if (clientSecurity == null)
            {
                return Default;
            }

            // The cache is keyed only on the client security reference. Default is read only
            // during a rebuild, so a later change to the default policy is not picked up while the
            // same client security keeps arriving.
            if (!ReferenceEquals(_knownHostingClientSecurity, clientSecurity))
            {
                _knownHostingClientSecurity = clientSecurity;
                var webViewClientSecurity = new WebViewClientSecurity(clientSecurity);
                IWebViewSecurity defaultSecurity = Default;
                _cachedHostingWebViewSecurity = defaultSecurity == null
                    ? webViewClientSecurity
                    : new WebViewCombiningSecurity(webViewClientSecurity, defaultSecurity);
            }

            return _cachedHostingWebViewSecurity;
        }
    }
}
