/*
 * Keeps the connection details for fingerprint login in settings storage and the password in
 * secure credential storage, under a key built from user name, host and port. Reading, writing and
 * deleting the password do nothing, returning null or false, until those three settings are
 * filled. MigratePasswordToSecureStorage moves a password once held in plain settings into secure
 * storage.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Service.SecureCredentialsStorage;
using DorvaLin.Core.Storage.SettingStorage;
using ISecureCredentialsStorageService = DorvaLin.Core.DSL.ViewModel.Service.SecureCredentialsStorage.ISecureCredentialsStorageService;

namespace DorvaLin.Core.DSL.ViewModel.Login
{
    public class FingerprintLoginInformation : IFingerprintLoginInformation
    {
        private readonly ISecureCredentialsStorageService _secureCredentialsStorageService;
        private const string KEY_PREFIX = "Fingerprint_";
        private const string MIGRATED_STRING = "Not_Saved_In_Settings";
        /// <summary>
        /// Defaults to MIGRATED_STRING, so a legacy entry that is absent reads as already migrated.
        /// </summary>
        private readonly Setting<string> _legacyPasswordSetting;

        public Setting<string> UserName { get; }

        /// <summary>
        /// Returns null without touching secure storage when no key can be built.
        /// </summary>
        public async Task<string> GetPasswordFromSecureStorage()
        {
            var storageKey = GetSecureStoragePasswordKey();
            return storageKey != null ? await _secureCredentialsStorageService.GetValueAsync(storageKey) : null;
        }

        public async Task<bool> SavePasswordToSecureStorage(string password)
        {
            var storageKey = GetSecureStoragePasswordKey();
            if (storageKey != null)
            {
                return await _secureCredentialsStorageService.StoreValueAsync(storageKey, password);
            }
            return false;
        }

        public async Task DeletePasswordFromSecureStorage()
        {
            var storageKey = GetSecureStoragePasswordKey();
            if (storageKey != null)
            {
                await _secureCredentialsStorageService.DeleteValueAsync(storageKey);
            }
        }

        public Setting<string> Host { get; }
        public Setting<string> Tenant { get; }
        public Setting<int> Port { get; }
        public Setting<bool> Ssl { get; }

        /// <summary>
        /// Every setting id carries the Fingerprint_ prefix; for example, Port is stored under
        /// Fingerprint_Port and defaults to 0.
        /// </summary>
        public FingerprintLoginInformation(ISettingStorage settingStorage, ISecureCredentialsStorageService secureCredentialsStorageService)
        {
            _secureCredentialsStorageService = secureCredentialsStorageService;
            
            UserName = new Setting<string>(settingStorage).WithId(KEY_PREFIX + "UserName").WithDefault(string.Empty);
            Host = new Setting<string>(settingStorage).WithId(KEY_PREFIX + "Host").WithDefault(string.Empty);
            Tenant = new Setting<string>(settingStorage).WithId(KEY_PREFIX + "Tenant").WithDefault(string.Empty);
            Port = new Setting<int>(settingStorage).WithId(KEY_PREFIX + "Port").WithDefault(0);
            Ssl = new Setting<bool>(settingStorage).WithId(KEY_PREFIX + "Ssl").WithDefault(false);
            _legacyPasswordSetting = new Setting<string>(settingStorage).WithId(KEY_PREFIX + "PassWord").WithDefault(MIGRATED_STRING);
            
        }

        /// <summary>
        /// Returns true when there is nothing to migrate. Otherwise the marker is written back to
        /// the setting before the secure save, so later calls return true at once. The result is
        /// that of SavePasswordToSecureStorage, which is false when no key can be built.
        /// </summary>
        public async Task<bool> MigratePasswordToSecureStorage()
        {
            if (_legacyPasswordSetting.Value == null || _legacyPasswordSetting.Value.Equals(MIGRATED_STRING))
            {
                return true;
            }

            var password = _legacyPasswordSetting.Value;
            _legacyPasswordSetting.Value = MIGRATED_STRING;
            return await SavePasswordToSecureStorage(password);
        }

        /// <summary>
        /// Constructs the key to store the password in the secure storage.
        /// We have to take the username, host and the port into considaration, otherwise one could login with the fingerprint to a connection other then the last one.
        /// </summary>
        /// A constructed key or null if we have no valid fingerprint data
        private string GetSecureStoragePasswordKey()
        {
            // Tenant and Ssl do not enter the key, and the parts are joined without separators.
            // For example, user "u1", host "h" and port 443 give "Fingerprint_u1h443"; an empty
            // user or host, or port 0, gives null.
            if (!string.IsNullOrEmpty(UserName.Value) && !string.IsNullOrEmpty(Host.Value) && Port.Value != 0)
            {
                return KEY_PREFIX + UserName.Value + Host.Value + Port.Value;
            }
            return null;
        }
    }
}
