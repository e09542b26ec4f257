/*
 * Declares a router that creates dynamic routers for sessions and removes a given one.
 */
namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing
{
    internal interface IWebServerSessionsRouter : IWebServerRouter
	{
		IWebServerDynamicRouter CreateSessionRouter();
		void RemoveSessionRouter(IWebServerDynamicRouter router);
	}
}
