using System;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Service.SecureCredentialsStorage;
using DorvaLin.Core.Storage.SettingStorage;

namespace DorvaLin.Core.DSL.ViewModel.Login
{
    /// <summary>
    /// Every property builds a new Setting keyed "Login_" plus a name on each read. The values live
    /// in setting storage, not in this object.
    /// </summary>
    public class LastLoginInformation : ILastLoginInformation
    {
        #region Variables

        /// <summary>
        /// Sentinel kept in the legacy password setting to mean no plaintext password is held
        /// there.
        /// </summary>
        public const string MigratedString = "Not_Saved_In_Settings";

        private const string KEY_PREFIX = "Login_";

        /// <summary>
        /// The service to secure credentials.
        /// </summary>
        private readonly ISecureCredentialsStorageService _secureCredentialsStorageService;

        /// <summary>
        /// A legacy setting to keep track of the password used to log into agent. This is not used anymore, it is kept
        /// to be backwards-compatible with old versions of Agent.
        /// </summary>
        private readonly Setting<string> _legacyPasswordSetting;

        #endregion

        public LastLoginInformation(ISecureCredentialsStorageService secureCredentialsStorageService)
        {
            _secureCredentialsStorageService = secureCredentialsStorageService;
            // Defaulting to the sentinel makes an unset legacy setting read as already migrated.
            _legacyPasswordSetting = SettingConstructor.ASetting<string>(KEY_PREFIX + "Password").WithDefault(MigratedString);

            // Runs on every construction. After the first migration the legacy value holds the
            // sentinel, so later runs do nothing. With autologin off, any plaintext password is
            // overwritten without being moved.
            if (AutologinEnabled.Value)
            {
                // There might be a saved password, migrate it to Secure Storage
                MigratePasswordToSecureStorage();
            }
            else
            {
                // Credentials should not be saved, make sure legacy password is not saved either.
                _legacyPasswordSetting.Value = MigratedString;
            }
        }

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the information holds a last login.
        /// </summary>
        public bool IsEmpty { get { return string.IsNullOrEmpty(Host.Value); } }

        /// <summary>
        /// Gets the user name of the last login.
        /// </summary>
        public Setting<string> UserName { get { return SettingConstructor.ASetting<string>(KEY_PREFIX + nameof(UserName)).WithDefault(""); } }

        /// <summary>
        /// Gets the host of the last login.
        /// </summary>
        public Setting<string> Host { get { return SettingConstructor.ASetting<string>(KEY_PREFIX + nameof(Host)).WithDefault(""); } }

        /// <summary>
        /// Gets the tenant of the last login.
        /// </summary>
        public Setting<string> Tenant { get { return SettingConstructor.ASetting<string>(KEY_PREFIX + nameof(Tenant)).WithDefault(""); } }

        /// <summary>
        /// Gets the port of the last login.
        /// </summary>
        public Setting<int> Port { get { return SettingConstructor.ASetting<int>(KEY_PREFIX + nameof(Port)); } }

        /// <summary>
        /// Gets whether SSL was used in the last login.
        /// </summary>
        public Setting<bool> Ssl { get { return SettingConstructor.ASetting<bool>(KEY_PREFIX + nameof(Ssl)); } }

        /// <summary>
        /// Indicates if automatic login should be enabled.
        /// </summary>
        public Setting<bool> AutologinEnabled { get { return SettingConstructor.ASetting<bool>(KEY_PREFIX + nameof(AutologinEnabled)); } }

        /// <summary>
        /// Gets the language of the last login.
        /// </summary>
        public Setting<string> Language { get { return SettingConstructor.ASetting<string>(KEY_PREFIX + "Locale").WithDefault(""); } }

        /// <summary>
        /// Gets the ServerVersion of the last login.
        /// </summary>
        public Setting<Version> ServerVersion { get { return SettingConstructor.ASetting<Version>(KEY_PREFIX + nameof(ServerVersion)).WithDefault(null); } }

        /// <summary>
        /// Gets the MajorServerVersion of the last login.
        /// </summary>
        public Setting<int> MajorServerVersion { get { return SettingConstructor.ASetting<int>(KEY_PREFIX + nameof(MajorServerVersion)); } }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets the saved password for this login from secure storage
        /// </summary>
        /// <returns>The password if it exists, null otherwise</returns>
        public async Task<string> GetPasswordFromSecureStorage()
        {
            string key = GetSecureStoragePasswordKey();
            // A null key means user, host or port is not saved. Null is returned without touching
            // secure storage.
            return key == null ? null : await _secureCredentialsStorageService.GetValueAsync(key);
        }

        /// <summary>
        /// Saves the given password in secure storage
        /// </summary>
        /// <param name="password">The password to save</param>
        /// <returns>True if successful, false otherwise</returns>
        public async Task<bool> SavePasswordToSecureStorage(string password)
        {
            string key = GetSecureStoragePasswordKey();
            // The short-circuit means nothing is written when the key is null, and false is
            // returned.
            return key != null && await _secureCredentialsStorageService.StoreValueAsync(key, password);
        }

        /// <summary>
        /// Deletes the password from secure storage
        /// </summary>
        public async Task DeletePasswordFromSecureStorage()
        {
            string key = GetSecureStoragePasswordKey();
            if (key != null)
            {
                await _secureCredentialsStorageService.DeleteValueAsync(key);
            }
        }

        /// <summary>
        /// Migrates the Application.Properties password to Secure Storage if it exists
        /// </summary>
        /// <returns>True if migration was successful, False otherwise</returns>
        public async Task<bool> MigratePasswordToSecureStorage()
        {
            // A null value or the sentinel means there is nothing to move, and that counts as
            // success.
            if (_legacyPasswordSetting?.Value == null || _legacyPasswordSetting.Value.Equals(MigratedString))
            {
                return true;
            }

            string password = _legacyPasswordSetting.Value;
            // The plaintext is cleared before the save is tried. If the save fails, the password
            // is gone rather than left for a retry.
            _legacyPasswordSetting.Value = MigratedString;

            // This needs UserName, Host and Port to be saved already. Otherwise it returns false
            // and autologin is switched off.
            bool success =  await SavePasswordToSecureStorage(password);

            if (!success)
            {
                // Could not migrate password. Not a big deal but the user will have to enter the password next time.
                AutologinEnabled.Value = false;
            }
            return success;
        }

        /// <summary>
        /// Gets the key that identifies this user, much shorter and much safer than trying to secure storage long urls.
        /// </summary>
        /// <returns>The key</returns>
        private string GetSecureStoragePasswordKey()
        {
            // Port 0 is the int default and is treated as no saved port.
            if (string.IsNullOrEmpty(UserName.Value) || string.IsNullOrEmpty(Host.Value) || Port.Value == 0)
            {
                return null;
            }
            // For example, user "u1", host "srv" and port 443 give the key "Login_u1srv443".
            return KEY_PREFIX + UserName.Value + Host.Value + Port.Value;
        }

        #endregion
    }
}
