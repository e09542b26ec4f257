/*
 * Builds hosting sessions that all share one web server, which the server factory creates and
 * which is started when a session first needs it. Each session gets that server's sessions router
 * and a client security object, built from the server's security and the absolute address of its
 * root path.
 */
using System.Threading.Tasks;
using VelreRa.Util;
using JetBrains.Annotations;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing;
using DorvaLin.Core.Framework.Common.Web.Security;

namespace DorvaLin.Core.Framework.Common.Web.Hosting
{
    internal class WebHostingSessionFactory : IWebHostingSessionFactory
    {
        [NotNull] private readonly IWebServerFactory _webServerFactory;
        [NotNull] private readonly IWebClientSecurityProvider _webClientSecurityProvider;

        /// <summary>
        /// Wraps server creation and start-up, which the constructor does not run itself;
        /// CreateSessionAsync awaits its Value to get the server.
        /// </summary>
        [NotNull] private readonly AsyncLazy<IWebServer> _webContentServerLazy;


        public WebHostingSessionFactory([NotNull] IWebServerFactory webServerFactory,
            [NotNull] IWebClientSecurityProvider webClientSecurityProvider)
        {
            _webServerFactory = webServerFactory;
            _webClientSecurityProvider = webClientSecurityProvider;

            _webContentServerLazy = new AsyncLazy<IWebServer>(delegate { return CreateServerAsync(); });
        }

        private async Task<IWebServer> CreateServerAsync()
        {
            var server = _webServerFactory.Create();

            // The server is returned only after its start completes, so whoever awaits the lazy
            // value gets a started server.
            await server.StartAsync();

            return server;
        }

        public async Task<IWebHostingSession> CreateSessionAsync()
        {
            var server = await _webContentServerLazy.Value;
            var clientSecurity = GetClientSecurity(server);

            var session = new WebHostingSession(server.Router.SessionsRouter, clientSecurity);

            return session;
        }

        [NotNull]
        private IWebClientSecurity GetClientSecurity([NotNull] IWebServer server)
        {
            return _webClientSecurityProvider.Get(server.Security,
                ((IWebServerRouter)server.Router).ComposeAbsoluteUri(WebPath.Root));
        }
    }
}
