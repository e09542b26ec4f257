/*
 * Checks server certificates, given whole or as a hash, and looks up client certificates and
 * credentials by host and optional port.
 */
using DorvaLin.Core.Framework.Common.Cryptography;

namespace DorvaLin.Core.Framework.Common.Web.Security {
    public interface IWebSecurity {
        bool VerifyServerCertificate(ICrossCertificate certificate);
        bool VerifyServerCertificate(byte[] certificateHash);

        bool TryGetClientCertificate(string host, int? port, out ICrossCertificateWithPrivateKey clientCertificate);

        bool TryGetCredentials(string host, int? port, out WebCredentials credentials);
    }
}
