namespace DorvaLin.Core.Framework.Common.Cryptography
{
    /// <summary>
    /// The public key of a key pair.
    /// </summary>
    public interface ICrossPublicKey : ICrossKey
    {
    }
}
