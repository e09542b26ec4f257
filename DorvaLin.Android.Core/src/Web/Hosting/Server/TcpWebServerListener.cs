/*
 * Android TCP listener for the web server that maps the async start and the stop calls onto the
 * base class's synchronous listening methods.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security;

namespace DorvaLin.Android.Core.Web.Hosting.Server
{
    public class TcpWebServerListener : TcpWebServerListenerBase
    {
        public TcpWebServerListener(WebServerHandleClientDelegate handleClientDelegate, IWebServerSecurity security)
            : base(handleClientDelegate, security)
        {
        }

        public override Task StartAsync()
        {
            // Listening starts synchronously, so an exception from StartListening reaches the
            // caller directly rather than through the returned task.
            base.StartListening(0);
            return Task.CompletedTask;
        }

        public override void Stop()
        {
            base.StopListening();
        }
    }
}
