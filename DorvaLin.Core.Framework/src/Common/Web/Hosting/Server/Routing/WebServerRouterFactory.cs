/*
 * Creates the three router kinds. Root and sessions routers receive this factory so they can
 * create their own child routers, while a session router receives only its base URI and session
 * id.
 */
using System;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing
{
    internal class WebServerRouterFactory : IWebServerRouterFactory
    {
        public IWebServerRootRouter CreateRootRouter(Uri baseUri, IWebServerSecurity webServerSecurity)
        {
            return new WebServerRootRouter(this, baseUri, webServerSecurity);
        }

        public IWebServerSessionsRouter CreateSessionsRouter(Uri baseUri)
        {
            return new WebServerSessionsRouter(this, baseUri);
        }

        public IWebServerSessionRouter CreateSessionRouter(Uri baseUri, string sessionId)
        {
            return new WebServerSessionRouter(baseUri, sessionId);
        }
    }
}
