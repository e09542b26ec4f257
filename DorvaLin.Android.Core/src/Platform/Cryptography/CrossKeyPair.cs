using DorvaLin.Core.Framework.Common.Cryptography;

namespace DorvaLin.Android.Core.Platform.Cryptography
{
    /// <summary>
    /// The two keys that CrossKeyPairGenerator makes or reads back.
    /// </summary>
    public class CrossKeyPair : ICrossKeyPair
    {
        public CrossKeyPair(ICrossPrivateKey privateKey, ICrossPublicKey publicKey)
        {
            Private = privateKey;
            Public = publicKey;
        }

        public ICrossPrivateKey Private { get; }

        public ICrossPublicKey Public { get; }
    }
}
