/*
 * Creates RSA key pairs, either freshly generated on the Java side or wrapped around already
 * encoded key bytes.
 */
using Java.Security;
using Java.Security.Spec;
using DorvaLin.Core.Framework.Common.Cryptography;

namespace DorvaLin.Android.Core.Platform.Cryptography
{
	public class CrossKeyPairGenerator : ICrossKeyPairGenerator
	{
		public ICrossKeyPair Generate(int keySize)
		{
			SecureRandom secureRandom;

			try
			{
				secureRandom = SecureRandom.InstanceStrong;
			}
			catch
			{
				// InstanceStrong can throw where no strong algorithm is available, so the default
				// generator is used instead.
				secureRandom = new SecureRandom();
			}

			var keyPairGenerator = KeyPairGenerator.GetInstance("RSA");
			keyPairGenerator.Initialize(keySize, secureRandom);

			var keyPair = keyPairGenerator.GenerateKeyPair();

			// No .NET RSA is passed, so AsDotNetPrivateKey on this key throws
			// PlatformNotSupportedException.
			return new CrossKeyPair(
				new CrossPrivateKey(keyPair.Private, null),
				new CrossPublicKey(keyPair.Public));
		}

		public ICrossKeyPair Generate(byte[] privateKeyBytes, byte[] publicKeyBytes)
		{
			return new CrossKeyPair(
				new CrossPrivateKey(privateKeyBytes),
				new CrossPublicKey(publicKeyBytes));
		}
	}
}
