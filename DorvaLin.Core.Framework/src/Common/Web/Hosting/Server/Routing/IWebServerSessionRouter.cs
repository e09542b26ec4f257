/*
 * Declares a disposable dynamic router tied to one session by its session ID.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing
{
    internal interface IWebServerSessionRouter : IWebServerDynamicRouter, IWebServerRouter, IDisposable
    {
        string SessionId { get; }
    }
}
