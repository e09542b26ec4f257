/*
 * Declares the top-level router, which also exposes the sessions router.
 */
namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing
{
    internal interface IWebServerRootRouter : IWebServerRouter
    {
        IWebServerSessionsRouter SessionsRouter { get; }
    }
}
