/*
 * Dispatches requests by their first path segment to per-session routers held in a dictionary
 * keyed by session id. CreateSessionRouter registers a new router under a generated id, and
 * RemoveSessionRouter drops it again. Lookups read the same dictionary that these two methods
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing
{
    internal class WebServerSessionsRouter : WebServerRouterBase, IWebServerSessionsRouter
    {
        private readonly Dictionary<string, IWebServerSessionRouter> _sessionRouters = new Dictionary<string, IWebServerSessionRouter>();

        private readonly IWebServerRouterFactory _webServerRouterFactory;

        public WebServerSessionsRouter(IWebServerRouterFactory webServerRouterFactory, Uri baseUri)
            : base(baseUri)
        {
            _webServerRouterFactory = webServerRouterFactory;
        }

        public override async Task<IWebResponse> HandleRequestAsync(IWebRequest request, WebPath relevantPath)
        {
            var firstSegment = relevantPath.FirstOrDefault();
            // Example: segments abc, files, x with abc registered are forwarded as files, x; an
            // empty or unknown first segment gets 403 Forbidden rather than 404.
            if (!string.IsNullOrEmpty(firstSegment) && _sessionRouters.TryGetValue(firstSegment, out var sessionRouter))
            {
                return await sessionRouter.HandleRequestAsync(request, relevantPath.SkipSegmentsAndClone(1));
            }
            else
            {
                return WebResponse.CreateForbidden();
            }
        }

        public IWebServerDynamicRouter CreateSessionRouter()
        {
            var sessionId = LorleRix.DomainEntity.GUID.Generate().ToString();
            // Resolved relative to BaseUri; the trailing slash lets later relative URIs resolve
            // beneath the session id instead of replacing it.
            var baseUri = new Uri(BaseUri, sessionId + "/");
            var sessionRouter = _webServerRouterFactory.CreateSessionRouter(baseUri, sessionId);

            _sessionRouters[sessionId] = sessionRouter;

            return sessionRouter;
        }

        public void RemoveSessionRouter(IWebServerDynamicRouter router)
        {
            // Routers that are not session routers are ignored, and removing an unknown id does
            // nothing.
            if (router is IWebServerSessionRouter sessionRouter)
            {
                _sessionRouters.Remove(sessionRouter.SessionId);
            }
        }
    }
}
