/*
 * Declares creation of three router levels: a root router from a base URI and security, a sessions
 * router, and a router per session ID.
 */
using System;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing
{
	internal interface IWebServerRouterFactory
    {
        IWebServerRootRouter CreateRootRouter(Uri baseUri, IWebServerSecurity webServerSecurity);
        IWebServerSessionsRouter CreateSessionsRouter(Uri baseUri);
        IWebServerSessionRouter CreateSessionRouter(Uri baseUri, string sessionId);
    }
}
