/*
 * Holds an RSA public key as X.509-encoded bytes or as a Java key, converting lazily in either
 * direction and caching what it builds.
 */
using Java.Security;
using Java.Security.Spec;
using DorvaLin.Core.Framework.Common.Cryptography;

namespace DorvaLin.Android.Core.Platform.Cryptography
{
	public class CrossPublicKey : ICrossPublicKey
	{
		private byte[] _bytes;
		private IPublicKey _javaPublicKey;

		public CrossPublicKey(byte[] keyBytes)
		{
			_bytes = keyBytes;
		}

		public CrossPublicKey(IPublicKey platformPublicKey)
		{
			_javaPublicKey = platformPublicKey;
		}

		public byte[] AsBytes()
		{
			if (_bytes == null)
			{
				_bytes = _javaPublicKey.GetEncoded();
			}

			return _bytes;
		}

		private IPublicKey AsJavaPublicKey()
		{
			if (_javaPublicKey != null)
			{
				return _javaPublicKey;
			}

			var keyFactory = KeyFactory.GetInstance("RSA");
			// The bytes must be X.509-encoded, the format GetEncoded returns for a Java public
			// key, so keys round-trip through AsBytes.
			var keySpec = new X509EncodedKeySpec(AsBytes());

			_javaPublicKey = keyFactory.GeneratePublic(keySpec);
			return _javaPublicKey;
		}

		public bool TryGetAs<TKey>(out TKey key)
			where TKey : class
		{
			if (typeof(TKey) == typeof(IPublicKey))
			{
				key = AsJavaPublicKey() as TKey;
				// Any type other than IPublicKey gives null and false.
				return true;
			}

			key = null;
			return false;
		}
	}
}
