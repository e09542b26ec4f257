using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace LorleRix.Backend.Interface.Http
{
    /// <summary>
    /// Pairs a platform certificate object with its raw bytes, so both can be used without
    /// converting one into the other.
    /// </summary>
    public class CertificateEntry<TCertificateType>
        where TCertificateType : class
    {
        public TCertificateType Object { get; }

        /// <summary>
        /// Raw DER-encoded certificate data.
        /// </summary>
        /// <remarks>
        /// Format is as described by the ITU-T X.509 standard (specified in ASN.1 syntax)
        /// </remarks>
        /// <seealso cref="X509Certificate.GetRawCertData"/>
        public byte[] Data { get; }

        public CertificateEntry(TCertificateType obj, byte[] data)
        {
            Object = obj;
            Data = data;
        }
    }
}
