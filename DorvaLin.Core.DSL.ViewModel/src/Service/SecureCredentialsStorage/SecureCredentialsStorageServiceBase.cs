/*
 * Wraps a platform key-value store. Each key is replaced by its SHA-256 hash before a subclass's
 * platform method sees it, and stored values carry a fixed prefix that reads strip off. Subclasses
 * implement only the three platform methods. A null or whitespace key makes each operation fail
 * without touching the store.
 */
using VelreRa.Util;

namespace DorvaLin.Core.DSL.ViewModel.Service.SecureCredentialsStorage {
    public abstract class SecureCredentialsStorageServiceBase : ISecureCredentialsStorageService {
        private readonly IHashUtil _hashUtil;

        protected abstract bool StoreValuePlatform(string key, string value);

        protected abstract string GetValuePlatform(string key);

        protected abstract bool DeleteValuePlatform(string key);

        protected SecureCredentialsStorageServiceBase( IHashUtil hashUtil) {
            _hashUtil = hashUtil;
        }

        public bool StoreValue(string key, string value) {
            // A null value is refused, but an empty one is allowed and is stored as the prefix
            // alone.
            if ((string.IsNullOrWhiteSpace(key)) || (value == null)) {
                return false;
            }
            var hashedKey = _hashUtil.GenerateSha256Hash(key);
            return StoreValuePlatform(hashedKey, PREFIX + value);
        }
        private const string PREFIX = "secureStoragePrefix";


        public string GetValue(string key) {
            if (string.IsNullOrWhiteSpace(key)) {
                return null;
            }
            var hashedKey = _hashUtil.GenerateSha256Hash(key);
            var result = GetValuePlatform(hashedKey);
            if (result == null) {
                return null;
            }
            // The prefix is 19 characters: a stored "secureStoragePrefix" reads back as "", and
            // "secureStoragePrefixabc" reads back as "abc". A missing entry stays null, so an
            // empty value and no value remain distinguishable.
            if (result.Length <= PREFIX.Length) {
                return string.Empty;
            }
            return result.Substring(PREFIX.Length, result.Length - PREFIX.Length);
        }


        public bool DeleteValue(string key) {
            if (string.IsNullOrWhiteSpace(key)) {
                return false;
            }
            var hashedKey = _hashUtil.GenerateSha256Hash(key);
            return DeleteValuePlatform(hashedKey);
        }
    }
}
