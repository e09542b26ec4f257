/*
 * Builds key pairs either fresh from a key size or from existing private and public key bytes.
 */
namespace DorvaLin.Core.Framework.Common.Cryptography
{
    public interface ICrossKeyPairGenerator
    {
        ICrossKeyPair Generate(int keySize);

        ICrossKeyPair Generate(byte[] privateKeyBytes, byte[] publicKeyBytes);
    }
}
