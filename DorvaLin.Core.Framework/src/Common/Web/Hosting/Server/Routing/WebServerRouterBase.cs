using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing
{
    /// <summary>
    /// A base implementation for a web server router.
    /// </summary>
    /// <seealso cref="IWebServerRouter" />
    internal abstract class WebServerRouterBase : IWebServerRouter
    {
        /// <summary>
        /// The base URI the router is handling content for.
        /// </summary>
        protected readonly Uri BaseUri;

        /// <summary>
        /// Handles a request asynchronously.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="relevantPath">The relevant path to handle.</param>
        public abstract Task<IWebResponse> HandleRequestAsync(IWebRequest request, WebPath relevantPath);

        /// <summary>
        /// Initializes a new instance of the <see cref="WebServerRouterBase"/> class.
        /// </summary>
        /// <param name="baseUri">The base URI.</param>
        protected WebServerRouterBase(Uri baseUri)
        {
            // Composing URIs relies on this base ending with "/". Without the trailing slash, new
            // Uri(base, relative) replaces the last base segment instead of appending to it.
            this.BaseUri = baseUri;
        }

        /// <summary>
        /// Composes the absolute URI for the relative path.
        /// </summary>
        /// <param name="relativePath">The relative path.</param>
        /// <remarks>
        /// The relative path must not begin with a forward-slash.
        /// </remarks>
        public Uri ComposeAbsoluteUri(WebPath relativePath)
        {
            // If the relative path begins with "/", it resolves from the host root and drops the
            // base path entirely.
            return relativePath.ComposeAbsoluteUri(this.BaseUri);
        }

        /// <summary>
        /// Composes the absolute URI for the relative path.
        /// </summary>
        /// <param name="relativeUri">The relative URI.</param>
        public Uri ComposeAbsoluteUri(Uri relativeUri)
        {
            // An absolute relativeUri replaces the base entirely, so the result is not guaranteed
            // to lie under BaseUri.
            return new Uri(this.BaseUri, relativeUri);
        }
    }
}
