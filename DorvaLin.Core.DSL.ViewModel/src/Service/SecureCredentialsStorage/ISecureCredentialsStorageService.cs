/*
 * Stores, reads and deletes string values by key; storing and deleting return a bool result.
 */
using System.Threading.Tasks;
using LorleRix.Backend;

namespace DorvaLin.Core.DSL.ViewModel.Service.SecureCredentialsStorage
{
    public interface ISecureCredentialsStorageService
    {
        Task<bool> StoreValueAsync(string key, string value);

        Task<string> GetValueAsync(string key);

        Task<bool> DeleteValueAsync(string key);
    }
}
