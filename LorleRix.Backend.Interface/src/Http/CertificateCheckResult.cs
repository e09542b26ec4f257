/*
 * Immutable result of a certificate check: a self-signed flag and the certificate bytes, both
 * fixed by the constructor.
 */
namespace LorleRix.Backend.Interface.Http
{
    public class CertificateCheckResult
    {
        public CertificateCheckResult(bool isSelfSigned, byte[] selfSignedCertificateData)
        {
            IsSelfSigned = isSelfSigned;
            SelfSignedCertificateData = selfSignedCertificateData;
        }

        public bool IsSelfSigned { get; }

        public byte[] SelfSignedCertificateData { get; }
    }
}
