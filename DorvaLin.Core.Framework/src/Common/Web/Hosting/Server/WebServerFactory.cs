/*
 * Builds web servers from one fixed set of listener factory, router factory, request parser and
 * response writer, injected once. Each server shares these collaborators but keeps its own
 * listener, router and cancellation state.
 */
using DorvaLin.Core.Framework.Common.Cryptography;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server
{
    internal class WebServerFactory : IWebServerFactory
    {
        private readonly IWebServerListenerFactory _webServerListenerFactory;
        private readonly IWebServerRouterFactory _webServerRouterFactory;
        private readonly IWebRequestParser _webRequestParser;
        private readonly IWebResponseWriter _webResponseWriter;

        public WebServerFactory(IWebServerListenerFactory webServerListenerFactory, IWebServerRouterFactory webServerRouterFactory, IWebRequestParser webRequestParser, IWebResponseWriter webResponseWriter)
        {
            _webServerListenerFactory = webServerListenerFactory;
            _webServerRouterFactory = webServerRouterFactory;
            _webRequestParser = webRequestParser;
            _webResponseWriter = webResponseWriter;
        }

        public IWebServer Create()
        {
            // The new server is not started; the caller must call StartAsync before it has a
            // listener or router.
            return new WebServer(_webServerListenerFactory, _webServerRouterFactory, _webRequestParser, _webResponseWriter);
        }
    }
}
