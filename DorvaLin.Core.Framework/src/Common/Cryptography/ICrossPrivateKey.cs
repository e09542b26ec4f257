/*
 * Private key that can also be handed out as a .NET RSA object.
 */
using System.Security.Cryptography;

namespace DorvaLin.Core.Framework.Common.Cryptography
{
    public interface ICrossPrivateKey : ICrossKey
    {
        RSA AsDotNetPrivateKey();
    }
}
