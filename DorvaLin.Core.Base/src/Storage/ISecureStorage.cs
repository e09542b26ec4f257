using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorvaLin.Core.Base.Storage
{
    /// <summary>
    /// Every call is asynchronous, and the store, delete and bool-returning methods report failure
    /// as false rather than throwing.
    /// </summary>
    public interface ISecureStorage
    {
        /// <summary>
        /// Returns all stored values, which key starts with the passed in prefix.
        /// A potential issue here could be using a prefix that describes a sub-prefix of a private secure storage key.
        /// Currently, this is not preventable, as our encrypted key output is not deterministic, but redundant.        
        /// </summary>
        /// <param name="prefix">Filter string</param>
        /// <returns>List of all matching stored string values</returns>
        Task<IReadOnlyCollection<string>> FindKeysAsync(string prefix);

        /// <summary>
        /// Returns, if the value is stored in the storage.
        /// </summary>
        /// <param name="key">The value's key.</param>
        /// <returns>True, if the key exists in the storage, otherwise false.</returns>
        Task<bool> ContainsKeyAsync(string key);

        /// <summary>
        /// Tries the get string value.
        /// </summary>
        /// <param name="key">The value's key.</param>
        /// <returns>The stored string value.</returns>
        Task<string> GetStringAsync(string key);

        /// <summary>
        /// Tries the get bytes value.
        /// </summary>
        /// <param name="key">The value's key.</param>
        /// <returns>The stored bytes value.</returns>
        Task<byte[]> GetBytesAsync(string key);

        /// <summary>
        /// Stores a string value under the passed in key. 
        /// </summary>
        /// <param name="key">The value's key.</param>
        /// <param name="value">The value's value</param>
        /// <returns>True, if the storing was successful, otherwise false.</returns>
        Task<bool> StoreStringAsync(string key, string value);

        /// <summary>
        /// Stores a bytes value under the passed in key.
        /// </summary>
        /// <param name="key">The value's key.</param>
        /// <param name="value">The value's value</param>
        /// <returns>True, if the storing was successful, otherwise false.</returns>
        Task<bool> StoreBytesAsync(string key, byte[] value);

        /// <summary>
        /// Deletes the value under the passed in key.
        /// </summary>
        /// <param name="key">The value's key.</param>
        /// <returns>True, if the deleting was successful, otherwise false.</returns>
        Task<bool> DeleteAsync(string key);
    }
}
