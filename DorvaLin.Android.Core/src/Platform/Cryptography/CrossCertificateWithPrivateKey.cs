/*
 * Extends the cross certificate with a private key and lazily builds a .NET certificate that
 * carries that key, reusing the base class's cached .NET certificate.
 */
using System.Security.Cryptography.X509Certificates;
using DorvaLin.Core.Framework.Common.Cryptography;

namespace DorvaLin.Android.Core.Platform.Cryptography
{
	public class CrossCertificateWithPrivateKey : CrossCertificate, ICrossCertificateWithPrivateKey
	{
		private X509Certificate2 _dotNetCertificateWithPrivateKey;

		public ICrossPrivateKey PrivateKey { get; }

		public CrossCertificateWithPrivateKey(byte[] certificateBytes, ICrossPrivateKey privateKey)
			: base(certificateBytes)
		{
			PrivateKey = privateKey;
		}

		public X509Certificate2 AsDotNetCertificateWithPrivateKey()
		{
			if (_dotNetCertificateWithPrivateKey == null)
			{
				// If AsDotNetPrivateKey throws, as CrossPrivateKey does without an RSA instance,
				// nothing is cached and the next call tries again.
				_dotNetCertificateWithPrivateKey = AsDotNetCertificate().CopyWithPrivateKey(
					PrivateKey.AsDotNetPrivateKey());
			}

			return _dotNetCertificateWithPrivateKey;
		}
	}
}
