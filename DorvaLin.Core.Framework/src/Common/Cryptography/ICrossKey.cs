/*
 * Key abstraction offering raw bytes and a Try-pattern conversion to a reference type TKey.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DorvaLin.Core.Framework.Common.Cryptography
{

    public interface ICrossKey
    {
        byte[] AsBytes();

        bool TryGetAs<TKey>(out TKey key) where TKey : class;
    }
}
