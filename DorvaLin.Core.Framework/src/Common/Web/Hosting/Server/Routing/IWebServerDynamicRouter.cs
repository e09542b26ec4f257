/*
 * Declares a disposable router with handlers registered per HTTP method and path, each with a
 * route type. Handlers can be unregistered again by method and path.
 */
using System;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing
{
	public interface IWebServerDynamicRouter : IWebServerRouter, IDisposable
	{
		void RegisterHandler(string method, WebPath path, IWebRequestHandler requestHandler, WebDynamicRouteType routeType);
		void UnregisterHandlers(string method, WebPath path);
	}
}
