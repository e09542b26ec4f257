/*
 * Disposable hosting session that turns relative paths or URIs into absolute URIs and holds
 * handlers registered by HTTP method, path and dynamic route type. Unregistering takes only the
 * method and path, with no handler argument.
 */
using System;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing;
using DorvaLin.Core.Framework.Common.Web.Security;

namespace DorvaLin.Core.Framework.Common.Web.Hosting
{
    public interface IWebHostingSession : IDisposable
    {
        Uri ComposeUri(WebPath relativePath);
        Uri ComposeUri(Uri relativeUri);

        void RegisterHandler(string method, WebPath path, WebDynamicRouteType routeType, IWebRequestHandler requestHandler);
        void UnregisterHandlers(string method, WebPath path);

        /// <summary>
        /// An interface member marked internal, so it is reachable only inside this assembly.
        /// </summary>
        internal IWebClientSecurity ClientSecurity { get; }
    }
}
