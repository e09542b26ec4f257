/*
 * Stores, reads and deletes string credentials in a secure storage, replacing each caller's key
 * with its SHA-256 hash before the storage sees it. Stored values carry a fixed prefix that reads
 * strip off again. A null or whitespace key returns false or null without touching storage.
 */
using VelreRa.Util;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Service.SecureCredentialsStorage
{
    public class SecureCredentialsStorageService : ISecureCredentialsStorageService
    {
        /// <summary>
        /// Reads cut this many characters, so changing it misreads values written earlier.
        /// </summary>
        private const string PREFIX = "secureStoragePrefix";

        private readonly ISecureStorage _secureStorage;
        private readonly IHashUtil _hashUtil;

        public SecureCredentialsStorageService(ISecureStorage secureStorage, IHashUtil hashUtil)
        {
            _secureStorage = secureStorage;
            _hashUtil = hashUtil;
        }

        public async Task<bool> StoreValueAsync(string key, string value)
        {
            // Only null is rejected; an empty value is stored as the prefix alone.
            if(string.IsNullOrWhiteSpace(key) || value == null) {
                return false;
            }

            var hashedKey = _hashUtil.GenerateSha256Hash(key);

            return await _secureStorage.StoreStringAsync(hashedKey, PREFIX + value);
        }

        public async Task<string> GetValueAsync(string key)
        {
            if(string.IsNullOrWhiteSpace(key)) {
                return null;
            }

            var hashedKey = _hashUtil.GenerateSha256Hash(key);

            // An absent key yields null, which callers can tell apart from a stored empty string.
            if(!(await _secureStorage.ContainsKeyAsync(hashedKey))) {
                return null;
            }

            var value = await _secureStorage.GetStringAsync(hashedKey);

            if (value == null)
            {
                return null;
            }

            // The prefix is 19 characters, so "secureStoragePrefixabc" (22) yields "abc", and a
            // bare prefix yields string.Empty.
            return value.Length > PREFIX.Length ? value.Substring(PREFIX.Length, value.Length - PREFIX.Length) : string.Empty;

        }

        public async Task<bool> DeleteValueAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return false;
            }

            // Hashing the same way reaches the entry that StoreValueAsync wrote.
            var hashedKey = _hashUtil.GenerateSha256Hash(key);

            return await _secureStorage.DeleteAsync(hashedKey);
        }

    }
}
