/*
 * Creates web server listeners, each bound to the security settings that the provider reports as
 * current when the listener is built.
 */
using DorvaLin.Core.Framework.Common.Web.Hosting.Server;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security;

namespace DorvaLin.Android.Core.Web.Hosting.Server
{
    public class TcpWebServerListenerFactory : IWebServerListenerFactory
    {
        private readonly IWebServerSecurityProvider _webServerSecurityProvider;

        public TcpWebServerListenerFactory(IWebServerSecurityProvider webServerSecurityProvider)
        {
            _webServerSecurityProvider = webServerSecurityProvider;
        }

        public IWebServerListener Create(WebServerHandleClientDelegate handleClientDelegate)
        {
            // Current is read on each Create, so a listener keeps the settings object it was given
            // even if the provider's current settings change later.
            return new TcpWebServerListener(handleClientDelegate, _webServerSecurityProvider.Current);
        }
    }
}
