/*
 * Supplies a security provider with TLS turned off. Its one shared security object reports no
 * certificates or credentials and hands each client stream back unchanged, so the server talks
 * over the raw connection.
 */
using System.IO;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Cryptography;
using DorvaLin.Core.Framework.Common.Web.Security;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security
{
    public class NullWebServerSecurityProvider : IWebServerSecurityProvider
    {
        public IWebServerSecurity Current { get; } = new NullWebServerSecurity();

        private class NullWebServerSecurity : IWebServerSecurity
        {
            public bool TlsEnabled => false;

            public ICrossCertificateWithPrivateKey ServerCertificate => null;

            public ICrossCertificateWithPrivateKey ClientCertificate => null;

            public WebCredentials Credentials => null;

            public Task<Stream> GetSecureClientStreamAsync(Stream clientStream)
            {
                // The same stream instance comes back as an already-completed task, so awaiting
                // callers never wait.
                return Task.FromResult(clientStream);
            }
        }
    }
}
