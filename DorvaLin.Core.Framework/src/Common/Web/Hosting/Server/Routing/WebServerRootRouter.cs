using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing
{
    /// <summary>
    /// A router specific for the web server root path.
    /// </summary>
    internal class WebServerRootRouter : WebServerRouterBase, IWebServerRootRouter
    {
        /// <summary>
        /// The path with the session endpoint.
        /// </summary>
        private const string PATH_SESSIONS = "sessions";

        /// <summary>
        /// The first path element of the path with static content.
        /// </summary>
        private const string PATH_STATIC_CONTENT = "static";

        /// <summary>
        /// The second path element of the path with static content for fonts.
        /// </summary>
        private const string PATH_STATIC_CONTENT_FONTS = "fonts";

        /// <summary>
        /// The server security configuration.
        /// </summary>
        private readonly IWebServerSecurity _webServerSecurity;

        /// <summary>
        /// Handler for serving static content files from the assembly.
        /// </summary>
        private readonly IWebRequestHandler _staticContentHandler;

        /// <summary>
        /// Gets the sessions router.
        /// </summary>
        public IWebServerSessionsRouter SessionsRouter { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="WebServerRootRouter"/> class.
        /// </summary>
        /// <param name="webServerRouterFactory">Server router factory to use for creating dependent routers.</param>
        /// <param name="baseUri">The base URI.</param>
        /// <param name="webServerSecurity">The server security configuration.</param>
        public WebServerRootRouter(IWebServerRouterFactory webServerRouterFactory, Uri baseUri, IWebServerSecurity webServerSecurity)
            : base(baseUri)
        {
            // Credentials are read on every request rather than captured here, so changing them on
            // the security object takes effect right away.
            this._webServerSecurity = webServerSecurity;

            // Dependent routers:
            // --> Sessions
            this.SessionsRouter = webServerRouterFactory.CreateSessionsRouter(new Uri(this.BaseUri, $"{PATH_SESSIONS}/"));

            // Static content handlers
            this._staticContentHandler = new ResourceFolderWebRequestHandler(this.GetType().GetTypeInfo().Assembly, "Common.Web.Hosting.StaticContent", TimeSpan.FromDays(1), true);
        }

        /// <summary>
        /// Handles a request asynchronously.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="relevantPath">The relevant path to handle.</param>
        public override async Task<IWebResponse> HandleRequestAsync(IWebRequest request, WebPath relevantPath)
        {
            // The relevant path must not be empty
            // -> allow access to */static/ and */favicon.ico
            // -> not into */
            if (relevantPath.Length <= 0)
            {
                // Access forbidden
                return WebResponse.CreateForbidden();
            }

            // Only static/fonts/... bypasses authentication. Other static content still requires
            // credentials. Only "static" is stripped, so the fonts handler receives "fonts/...",
            // for example "static/fonts/a.woff" becomes "fonts/a.woff". The comparison is
            // case-sensitive, so "Static/fonts" falls through to the credential check.
            if ((relevantPath.Length >= 2) && string.Equals(relevantPath.First(), PATH_STATIC_CONTENT, StringComparison.Ordinal) && string.Equals(relevantPath.ElementAt(1), PATH_STATIC_CONTENT_FONTS, StringComparison.Ordinal))
            {
                // Static content is served regardless of server security settings
                return await this._staticContentHandler.HandleAsync(request, relevantPath.SkipSegmentsAndClone(1));
            }

            // This runs after the fonts check and before every other branch, so sessions, static
            // content and favicon are all protected when credentials are configured. The header
            // value must equal the configured value exactly, by ordinal comparison.
            if (((this._webServerSecurity.Credentials != null) && !string.Equals(this._webServerSecurity.Credentials.AuthorizationValue, request.Authorization)))
            {
                // User has insufficient access rights
                return WebResponse.CreateUnauthorized("Basic realm=\"DorvaLin\"");
            }

            // --> Sessions
            if (string.Equals(relevantPath.First(), PATH_SESSIONS, StringComparison.Ordinal))
            {
                // The "sessions" segment is removed, so the sessions router sees paths relative to
                // its own base URI "sessions/".
                return await this.SessionsRouter.HandleRequestAsync(request, relevantPath.SkipSegmentsAndClone(1));
            }

            // --> Static
            if (string.Equals(relevantPath.First(), PATH_STATIC_CONTENT, StringComparison.Ordinal))
            {
                // Only a relative path is passed to the static content handler
                // Skip the already consumed path segments when routing
                return await this._staticContentHandler.HandleAsync(request, relevantPath.SkipSegmentsAndClone(1));
            }

            // Favicon
            if (string.Equals(relevantPath.Last(), "favicon.ico", StringComparison.Ordinal))
            {
                // The content is current not available; HTTP 204 is returned which usually causes the client to not
                // request favicon.ico again but still being able to add a favicon later on if desired
                return WebResponse.CreateNoContent();
            }

            // The path is invalid and therefore not available
            // Forbidden is returned instead of not found to obscure what actual paths and information are available on this server
            return WebResponse.CreateForbidden();
        }
    }
}
