/*
 * Each entry's name and value are encrypted separately with AES-CBC under a single 32-byte secret.
 * Every lookup walks all preference entries, decrypts each stored name and compares it with the
 * plain key, so a read costs one decryption per entry. Store and delete run under the same lock
 * that guards loading the secret. Because C# locks are reentrant, the Secret call made inside a
 * store does not deadlock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using DorvaLin.Core.Base.Storage;

namespace DorvaLin.Android.Core.Platform
{
    /// <summary>
    /// Keeps values encrypted in the app's private preferences: both the key and the value of an entry are encrypted
    /// with AES under the app's own secret (a random IV each time, so the stored form of a key is not deterministic;
    /// lookups decrypt the stored keys). The secret lies in the app's private files folder.
    /// Failures are reported as false or null, never thrown.
    /// </summary>
    public class SecureStorage : ISecureStorage
    {
        /// <summary>
        /// Name of the private preference file that holds the encrypted entries.
        /// </summary>
        private const string PREFERENCE_NAME = "SecureStorage";
        /// <summary>
        /// File in the app's files folder holding the raw 32 bytes of the AES key.
        /// </summary>
        private const string SECRET_FILE = "securestorage.key";

        /// <summary>
        /// Serialises store and delete against each other and against the first load of the secret.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Cached after the first read so the key file is read only once per instance.
        /// </summary>
        private byte[] _secret;

        private ISharedPreferences Preferences => Application.Context.GetSharedPreferences(PREFERENCE_NAME, FileCreationMode.Private);

        public Task<IReadOnlyCollection<string>> FindKeysAsync(string prefix)
        {
            // A null prefix counts as empty, so every key is returned. The match is ordinal and
            // therefore case-sensitive.
            IReadOnlyCollection<string> keys = Entries().Select(e => e.Key).Where(k => k.StartsWith(prefix ?? string.Empty, StringComparison.Ordinal)).ToList();
            return Task.FromResult(keys);
        }

        public Task<bool> ContainsKeyAsync(string key)
        {
            return Task.FromResult(StoredKey(key) != null);
        }

        public async Task<string> GetStringAsync(string key)
        {
            var bytes = await GetBytesAsync(key);
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        public Task<byte[]> GetBytesAsync(string key)
        {
            var storedKey = StoredKey(key);
            if (storedKey == null)
            {
                return Task.FromResult<byte[]>(null);
            }
            // Decrypt returns null when the stored value cannot be decoded, so a damaged entry
            // reads as missing.
            return Task.FromResult(Decrypt(Preferences.GetString(storedKey, null)));
        }

        public Task<bool> StoreStringAsync(string key, string value)
        {
            return StoreBytesAsync(key, value == null ? null : Encoding.UTF8.GetBytes(value));
        }

        public Task<bool> StoreBytesAsync(string key, byte[] value)
        {
            // A null value is refused rather than stored, so deleting is done only through
            // DeleteAsync.
            if (key == null || value == null)
            {
                return Task.FromResult(false);
            }
            try
            {
                lock (_lock)
                {
                    var editor = Preferences.Edit();
                    // The encrypted name changes with every write because of the random IV, so the
                    // old entry must be found by decryption and removed; otherwise a second entry
                    // with the same key would appear.
                    var storedKey = StoredKey(key);
                    if (storedKey != null)
                    {
                        editor.Remove(storedKey);
                    }
                    editor.PutString(Encrypt(Encoding.UTF8.GetBytes(key)), Encrypt(value));
                    // The result is Commit's success flag; the write happens synchronously on this
                    // thread.
                    return Task.FromResult(editor.Commit());
                }
            }
            catch (Exception)
            {
                return Task.FromResult(false);
            }
        }

        public Task<bool> DeleteAsync(string key)
        {
            lock (_lock)
            {
                var storedKey = StoredKey(key);
                if (storedKey == null)
                {
                    return Task.FromResult(false);
                }
                return Task.FromResult(Preferences.Edit().Remove(storedKey).Commit());
            }
        }

        /// <summary>
        /// The stored (encrypted) form of a key, or null.
        /// </summary>
        private string StoredKey(string key)
        {
            // With no match, FirstOrDefault yields a default tuple whose Stored is null, which
            // callers read as "not found".
            return Entries().FirstOrDefault(e => e.Key == key).Stored;
        }

        private IEnumerable<(string Key, string Stored)> Entries()
        {
            foreach (var stored in Preferences.All.Keys)
            {
                // Entries that cannot be decrypted, for example ones written under another secret,
                // are skipped and stay invisible.
                var key = Decrypt(stored);
                if (key != null)
                {
                    yield return (Encoding.UTF8.GetString(key), stored);
                }
            }
        }

        private string Encrypt(byte[] plain)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Secret();
                aes.GenerateIV();
                var cipher = aes.EncryptCbc(plain, aes.IV);
                // Stored form is Base64 of the 16-byte IV followed by the ciphertext; Decrypt
                // splits it at byte 16.
                return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
            }
        }

        private byte[] Decrypt(string stored)
        {
            try
            {
                var bytes = Convert.FromBase64String(stored);
                using (var aes = Aes.Create())
                {
                    aes.Key = Secret();
                    // A value shorter than 16 bytes, bad Base64 or wrong padding throws, and the
                    // catch turns that into null.
                    return aes.DecryptCbc(bytes.AsSpan(16), bytes.AsSpan(0, 16));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private byte[] Secret()
        {
            lock (_lock)
            {
                if (_secret == null)
                {
                    var path = Path.Combine(Application.Context.FilesDir.AbsolutePath, SECRET_FILE);
                    if (!File.Exists(path))
                    {
                        // Created only when the file is missing; a 32-byte key gives AES-256.
                        // Replacing or losing the file makes every existing entry unreadable.
                        File.WriteAllBytes(path, RandomNumberGenerator.GetBytes(32));
                    }
                    _secret = File.ReadAllBytes(path);
                }
                return _secret;
            }
        }
    }
}
