/*
 * Holds the stored connection settings used for fingerprint login, and reads, saves, deletes and
 * migrates the password in secure storage.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Storage.SettingStorage;

namespace DorvaLin.Core.DSL.ViewModel.Login
{
    public interface IFingerprintLoginInformation
    {
        Setting<string> UserName { get; }
        Setting<string> Host { get; }
        Setting<string> Tenant { get; }
        Setting<int> Port { get; }
        Setting<bool> Ssl { get; }

        Task<string> GetPasswordFromSecureStorage();
        Task<bool> SavePasswordToSecureStorage(string password);
        Task DeletePasswordFromSecureStorage();
        /// <summary>
        /// Reports its outcome as a bool, as saving does.
        /// </summary>
        Task<bool> MigratePasswordToSecureStorage();
    }
}
