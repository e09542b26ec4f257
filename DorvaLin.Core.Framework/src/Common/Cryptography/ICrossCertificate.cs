/*
 * Two certificate abstractions. The first exposes a hash, raw bytes, a .NET X509Certificate2 and
 * typed access through TryGetAs. The second adds a private key and a .NET certificate that
 * includes that key. Equality can be tested against another certificate or a bare hash.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DorvaLin.Core.Framework.Common.Cryptography
{
    public interface ICrossCertificate
    {
        byte[] Hash { get; }

        byte[] AsBytes();

        X509Certificate2 AsDotNetCertificate();

        /// <summary>
        /// The class constraint on TCertificate lets the out value be null when the Try call
        /// returns false.
        /// </summary>
        bool TryGetAs<TCertificate>(out TCertificate certificate) where TCertificate : class;

        bool Equals(ICrossCertificate otherCertificate);
        bool Equals(byte[] otherCertificateHash);
    }

    public interface ICrossCertificateWithPrivateKey : ICrossCertificate
    {
        ICrossPrivateKey PrivateKey { get; }

        X509Certificate2 AsDotNetCertificateWithPrivateKey();
    }
}
