/*
 * Pairs one private key with one public key, both read-only.
 */
namespace DorvaLin.Core.Framework.Common.Cryptography
{
    public interface ICrossKeyPair
    {
        ICrossPrivateKey Private { get; }
        ICrossPublicKey Public { get; }
    }
}
