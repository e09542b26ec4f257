/*
 * Builds a WebClientSecurity from a server's security settings and caches only the most recent
 * one. It rebuilds when the server security object changes by reference, or when the base URI's
 * host or port changes. Repeated Get calls for the same server and address return the same
 * instance.
 */
namespace DorvaLin.Core.Framework.Common.Web.Security
{
    using System;
    using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security;

    internal class WebClientSecurityProvider : IWebClientSecurityProvider
    {
        /// <summary>
        /// These three fields record the inputs that produced the cached client security and act as
        /// the cache key.
        /// </summary>
        private IWebServerSecurity _knownServerSecurity;
        private string _knownServerHost;
        private int _knownServerPort;
        private IWebClientSecurity _cachedClientSecurity;

        public IWebClientSecurity Get(IWebServerSecurity serverSecurity, Uri serverBaseUri)
        {
            string host = serverBaseUri.Host;
            int port = serverBaseUri.Port;

            // Security is compared by reference, so a different object with identical settings
            // still causes a rebuild. Host is compared as an exact, case-sensitive string.
            if (!ReferenceEquals(_knownServerSecurity, serverSecurity) || _knownServerHost != host ||
                _knownServerPort != port)
            {
                _knownServerSecurity = serverSecurity;
                _knownServerHost = host;
                _knownServerPort = port;
                _cachedClientSecurity = CreateClientSecurity(serverSecurity, host, port);
            }

            return _cachedClientSecurity;
        }

        /// <summary>
        /// The server certificate is trusted and the client certificate is registered only when TLS
        /// is enabled. Credentials are registered regardless of TLS. Both are stored under the
        /// given host and port, so a later lookup for that host finds them.
        /// </summary>
        private IWebClientSecurity CreateClientSecurity(IWebServerSecurity serverSecurity, string host, int port)
        {
            var clientSecurity = new WebClientSecurity();

            if (serverSecurity.TlsEnabled)
            {
                if (serverSecurity.ServerCertificate != null)
                {
                    clientSecurity.TrustServerCertificate(serverSecurity.ServerCertificate);
                }

                if (serverSecurity.ClientCertificate != null)
                {
                    clientSecurity.SetClientCertificate(host, port, serverSecurity.ClientCertificate);
                }
            }

            if (serverSecurity.Credentials != null)
            {
                clientSecurity.SetCredentials(host, port, serverSecurity.Credentials);
            }

            return clientSecurity;
        }
    }
}
