/*
 * Wraps one encoded certificate and builds a .NET X509Certificate2 or a Java X509Certificate from
 * it on demand, caching each form after its first build. The raw bytes stay the single source for
 * every conversion, and equality is decided only by comparing certificate hashes.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Java.Security.Cert;
using DorvaLin.Core.Framework.Common.Cryptography;

namespace DorvaLin.Android.Core.Platform.Cryptography
{
	public class CrossCertificate : ICrossCertificate
	{
		private readonly byte[] _certificateBytes;

		private Java.Security.Cert.X509Certificate _javaCertificate;
		private X509Certificate2 _dotNetCertificate;

		/// <summary>
		/// Filled on the first read of Hash and never recomputed, so its value depends on whether
		/// AsDotNetCertificate had already run at that moment.
		/// </summary>
		private byte[] _hash;
		public byte[] Hash => GetHash();

		public CrossCertificate(byte[] certificateBytes)
		{
			_certificateBytes = certificateBytes;
		}

		private byte[] GetHash()
		{
			if (_hash == null)
			{
				_hash = CalculateHash();
			}

			return _hash;
		}

		private byte[] CalculateHash()
		{
			if (_dotNetCertificate != null)
			{
				return _dotNetCertificate.GetCertHash();
			}
			
			// When no .NET certificate has been built yet, the SHA-1 digest is taken directly over
			// the stored bytes.
			return new SHA1Managed().ComputeHash(_certificateBytes);
		}

		public byte[] AsBytes()
		{
			return _certificateBytes;
		}

		public X509Certificate2 AsDotNetCertificate()
		{
			if (_dotNetCertificate == null)
			{
				_dotNetCertificate = new X509Certificate2(_certificateBytes);
			}
			
			return _dotNetCertificate;
		}

		private Java.Security.Cert.X509Certificate AsJavaCertificate()
		{
			if (_javaCertificate == null)
			{
				var certificateFactory = Java.Security.Cert.CertificateFactory.GetInstance("X.509");
				
				using (var inStream = new MemoryStream(_certificateBytes))
				{
					_javaCertificate = (Java.Security.Cert.X509Certificate)certificateFactory
						.GenerateCertificate(inStream);
				}
			}

			return _javaCertificate;
		}

		public bool TryGetAs<TCertificate>(out TCertificate certificate)
			where TCertificate : class
		{
			// Only the Java certificate type is supported; any other type argument yields null and
			// false.
			if (typeof(TCertificate) == typeof(Java.Security.Cert.X509Certificate))
			{
				certificate = AsJavaCertificate() as TCertificate;
				return certificate != null;
			}

			certificate = null;
			return false;
		}

		public bool Equals(ICrossCertificate other)
		{
			// A null other passes a null hash on, which the overload below turns into false.
			return Equals(other?.Hash);
		}

		public bool Equals(byte[] otherCertificateHash)
		{
			return otherCertificateHash != null
			       && Hash.SequenceEqual(otherCertificateHash);
		}
	}
}
