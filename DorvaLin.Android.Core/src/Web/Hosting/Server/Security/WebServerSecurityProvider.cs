/*
 * Supplies the embedded web server's security settings on Android: new random credentials with no
 * certificates, plus a callback that turns each accepted client stream into the stream the server
 * reads. When settings have TLS enabled, the callback wraps the connection in an SslStream and
 * authenticates as server; if a client certificate is configured, only a client whose certificate
 * hash matches it is accepted.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Storage;
using DorvaLin.Core.Framework.Common.Cryptography;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security;
using DorvaLin.Core.Framework.Common.Web.Security;

namespace DorvaLin.Android.Core.Web.Hosting.Server.Security
{
    public class WebServerSecurityProvider : WebServerSecurityProviderBase
    {
        public WebServerSecurityProvider(ICrossKeyPairGenerator crossKeyPairGenerator, ISecureStorage secureStorage)
            : base(crossKeyPairGenerator, secureStorage)
        {
        }

        protected override IWebServerSecurity CreateSecurityParams()
        {
            // Two separately drawn 16-byte random values feed the credentials, so each new
            // settings object gets fresh ones.
            WebCredentials credentials = CreateCredentials(GetRandomBytes(16), GetRandomBytes(16));
            return new WebServerSecurity(false, null, null, credentials, GetSecureClientStreamAsync);
        }

        private byte[] GetRandomBytes(int length)
        {
            var bytes = new byte[length];

            // If the cryptographic generator throws, the error is passed on to the caller.
            RandomNumberGenerator.Create().GetBytes(bytes);

            return bytes;
        }

        protected override async Task<Stream> GetSecureClientStreamAsync(IWebServerSecurity security, Stream clientStream)
        {
            if (!security.TlsEnabled)
                return clientStream;

            // A configured client certificate turns on both the client certificate request and the
            // custom validation callback.
            bool requireClientCertificate = security.ClientCertificate != null;

            SslStream sslStream;
            if (requireClientCertificate)
            {
                sslStream = new SslStream(clientStream, false, (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) =>
                {
                    // Acceptance rests only on the hash comparison in VerifyClientCertificate.
                    return VerifyClientCertificate(security.ClientCertificate, certificate);
                });
            }
            else
                sslStream = new SslStream(clientStream, false);

            X509Certificate2 serverCertificate = security.ServerCertificate.AsDotNetCertificateWithPrivateKey();
            // The last false skips revocation checks; since the SslStream was built with
            // leaveInnerStreamOpen false, disposing the returned stream also closes clientStream.
            await sslStream.AuthenticateAsServerAsync(serverCertificate, requireClientCertificate, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12 | SslProtocols.Tls13, false);
            return sslStream;
        }

        private bool VerifyClientCertificate(ICrossCertificate clientCertificate, X509Certificate incomingCertificate)
        {
            // No incoming certificate means rejection; otherwise the match is decided by
            // ICrossCertificate.Equals on the incoming certificate's hash bytes.
            return incomingCertificate != null && clientCertificate.Equals(incomingCertificate.GetCertHash());
        }
    }
}
