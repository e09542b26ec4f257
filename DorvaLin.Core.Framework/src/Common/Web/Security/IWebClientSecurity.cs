/*
 * Declares checks of a server certificate, given either the certificate or its hash. It also
 * declares try-lookups of a client certificate and credentials for a host and an optional port.
 */
using DorvaLin.Core.Framework.Common.Cryptography;

namespace DorvaLin.Core.Framework.Common.Web.Security
{
    public interface IWebClientSecurity
    {
        bool VerifyServerCertificate(ICrossCertificate certificate);
        bool VerifyServerCertificate(byte[] certificateHash);
        bool TryGetClientCertificate(string host, int? port, out ICrossCertificateWithPrivateKey clientCertificate);
        bool TryGetCredentials(string host, int? port, out WebCredentials credentials);
    }
}
