/*
 * Gives one hosting session its own dynamic router, taken from the shared sessions router at
 * construction, and forwards URI building and handler registration to it. The parent sessions
 * router is kept only so that Dispose can detach the session router before disposing it. All URI
 * and handler members go through that one router, so they depend on it staying alive.
 */
using System;
using JetBrains.Annotations;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing;
using DorvaLin.Core.Framework.Common.Web.Security;

namespace DorvaLin.Core.Framework.Common.Web.Hosting
{
    internal class WebHostingSession : IWebHostingSession
    {
        #region --- Fields ---

        [NotNull] private readonly IWebServerDynamicRouter _sessionRouter;
        [NotNull] private readonly IWebServerSessionsRouter _sessionsRouter;

        #endregion

        #region --- Lifecycle ---

        public WebHostingSession(
            [NotNull] IWebServerSessionsRouter sessionsRouter,
            [NotNull] IWebClientSecurity clientSecurity)
        {
            _sessionsRouter = sessionsRouter;
            ClientSecurity = clientSecurity;
            // The router is created once here and reused by every URI and handler call for this
            // session's lifetime.
            _sessionRouter = _sessionsRouter.CreateSessionRouter();
        }

        #endregion

        #region --- Properties ---

        [NotNull]
        public IWebClientSecurity ClientSecurity { get; }

        #endregion

        #region --- URIs ---

        [NotNull]
        public Uri ComposeUri(WebPath relativePath)
        {
            return _sessionRouter.ComposeAbsoluteUri(relativePath);
        }

        [NotNull]
        public Uri ComposeUri(Uri relativeUri)
        {
            return _sessionRouter.ComposeAbsoluteUri(relativeUri);
        }

        #endregion

        #region --- Handlers ---

        public void RegisterHandler(
            string method,
            WebPath path,
            WebDynamicRouteType routeType,
            IWebRequestHandler requestHandler)
        {
            // The arguments are reordered to fit the router's signature, which takes the route
            // type last.
            _sessionRouter.RegisterHandler(method, path, requestHandler, routeType);
        }

        public void UnregisterHandlers(string method, WebPath path)
        {
            _sessionRouter.UnregisterHandlers(method, path);
        }

        #endregion

        #region --- IDisposable ---

        public void Dispose()
        {
            // The router is removed from the sessions router first, so the sessions router no
            // longer holds it when it is disposed.
            _sessionsRouter.RemoveSessionRouter(_sessionRouter);
            _sessionRouter.Dispose();
        }

        #endregion
    }
}
