/*
 * Declares a web server that starts asynchronously and stops synchronously. It exposes its
 * security settings and the root router for its requests.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server
{
    internal interface IWebServer
    {
        IWebServerSecurity Security { get; }
        IWebServerRootRouter Router { get; }
        Task StartAsync();
        void Stop();
    }
}
