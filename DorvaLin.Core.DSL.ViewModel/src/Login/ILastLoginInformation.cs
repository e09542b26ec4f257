using System.Threading.Tasks;
using DorvaLin.Core.Storage.SettingStorage;

namespace DorvaLin.Core.DSL.ViewModel.Login
{
    public interface ILastLoginInformation
    {
        /// <summary>
        /// True when there is no stored last login to prefill.
        /// </summary>
        bool IsEmpty { get; }
        Setting<string> UserName { get; }
        Setting<string> Host { get; }
        Setting<string> Tenant { get; }
        Setting<int> Port { get; }
        Setting<bool> Ssl { get; }
        Setting<bool> AutologinEnabled { get; }
        Setting<string> Language { get; }
        Setting<System.Version> ServerVersion { get; }
        /// <summary>
        /// Stored apart from ServerVersion so it can be read without parsing the version.
        /// </summary>
        Setting<int> MajorServerVersion { get; }

        /// <summary>
        /// Retrieves the password in a thread-safe manner
        /// </summary>
        Task<string> GetPasswordFromSecureStorage();
        /// <summary>
        /// Saves the password in a thread-safe manner
        /// </summary>
        Task<bool> SavePasswordToSecureStorage(string password);
        /// <summary>
        /// Deletes the password in a thread-safe manner
        /// </summary>
        Task DeletePasswordFromSecureStorage();
    }
}
