/*
 * Holds an RSA private key as PKCS#8 bytes, a Java key, or both, converting between them lazily
 * and caching the result; a .NET RSA form exists only when one was handed to the constructor.
 */
using System;
using System.Security.Cryptography;
using Java.Security;
using Java.Security.Spec;
using DorvaLin.Core.Framework.Common.Cryptography;

namespace DorvaLin.Android.Core.Platform.Cryptography
{
	public class CrossPrivateKey : ICrossPrivateKey
	{
		private byte[] _bytes;
		private IPrivateKey _javaPrivateKey;
		private readonly RSA _dotNetPrivateKey;

		public CrossPrivateKey(byte[] keyBytes)
		{
			_bytes = keyBytes;
		}

		public CrossPrivateKey(IPrivateKey platformPrivateKey, RSA dotNetPrivateKey)
		{
			_javaPrivateKey = platformPrivateKey;
			_dotNetPrivateKey = dotNetPrivateKey;
		}

		public byte[] AsBytes()
		{
			if (_bytes == null)
			{
				// For a key built from a Java key, its encoded form becomes the cached bytes.
				_bytes = _javaPrivateKey.GetEncoded();
			}

			return _bytes;
		}

		private IPrivateKey AsJavaPrivateKey()
		{
			if (_javaPrivateKey != null)
			{
				return _javaPrivateKey;
			}

			var keyFactory = KeyFactory.GetInstance("RSA");
			var keySpec = new PKCS8EncodedKeySpec(AsBytes());

			_javaPrivateKey = keyFactory.GeneratePrivate(keySpec);
			return _javaPrivateKey;
		}

		public RSA AsDotNetPrivateKey()
		{
			if (_dotNetPrivateKey == null)
			{
				throw new PlatformNotSupportedException();
			}

			return _dotNetPrivateKey;
		}

		public bool TryGetAs<TKey>(out TKey key)
			where TKey : class
		{
			if (typeof(TKey) == typeof(IPrivateKey))
			{
				key = AsJavaPrivateKey() as TKey;
				// Returns true for IPrivateKey before any parsing; malformed bytes make KeyFactory
				// throw rather than return false.
				return true;
			}

			key = null;
			return false;
		}
	}
}
