using System;
using System.Net;
using LorleRix.Backend.Http.Authentication;
using LorleRix.Backend.Http.ServerCertificates;

namespace LorleRix.Backend.Http
{
    /// <summary>
    /// Describes one server: address, scheme, and the optional authentication, trust and proxy
    /// settings.
    /// </summary>
    public class HttpEndpoint
    {
        /// <summary>
        /// Gets the server host.
        /// </summary>
        /// <value>The host.</value>
        public string Host { get; }

        /// <summary>
        /// Gets the server port.
        /// </summary>
        /// <value>The port.</value>
        public int Port { get; }
        
        /// <summary>
        /// Gets the URI scheme name.
        /// </summary>
        /// <value>The scheme.</value>
        public string Scheme { get; }
        
        /// <summary>
        /// Gets a value indicating whether this is a secure endpoint.
        /// </summary>
        /// <value><c>true</c> if secure; otherwise, <c>false</c>.</value>
        public bool Secure { get; }
        
        /// <summary>
        /// Gets the authentication.
        /// </summary>
        /// <value>The authentication.</value>
        public IHttpAuthentication Authentication { get; }
        
        /// <summary>
        /// Gets the proxy.
        /// </summary>
        /// <value>The proxy.</value>
        public IWebProxy Proxy { get; }

        /// <summary>
        /// Gets the custom server trust.
        /// </summary>
        /// <value>The custom server trust.</value>
        public ServerTrustConfiguration CustomServerTrust { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpEndpoint"/> class.
        /// </summary>
        /// <param name="host">The host.</param>
        /// <param name="port">The port.</param>
        /// <param name="scheme">The scheme.</param>
        /// <param name="authentication">The authentication.</param>
        /// <param name="customServerTrust">The custom server trust.</param>
        /// <param name="proxy">The proxy.</param>
        public HttpEndpoint(string host, int port, string scheme, IHttpAuthentication authentication = null, ServerTrustConfiguration customServerTrust = null, IWebProxy proxy = null)
        {
            Host = host;
            // The port is stored as given, without range checks and without deriving it from the
            // scheme.
            Port = port;
            // Only "https", in any letter case, counts as secure. Null or any other scheme is
            // insecure.
            Secure = string.Equals(scheme, "https", StringComparison.OrdinalIgnoreCase);
            // Normalised to one of two lowercase values, so "HTTPS" gives "https" and "ftp" gives
            // "http".
            Scheme = Secure ? "https" : "http";
            // Omitted optional arguments leave these properties null.
            Authentication = authentication;
            CustomServerTrust = customServerTrust;
            Proxy = proxy;
        }
    }
}
