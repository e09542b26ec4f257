/*
 * A dynamic router tagged with the session id that the sessions router uses as its key for lookup
 * and removal.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing
{
    internal class WebServerSessionRouter : WebServerDynamicRouter, IWebServerSessionRouter
    {
        public string SessionId { get; }

        public WebServerSessionRouter(Uri baseUri, string sessionId)
            : base(baseUri)
        {
            SessionId = sessionId;
        }
    }
}
