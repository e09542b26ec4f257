/*
 * Exposes an Enabled flag, a synchronous enable and an asynchronous disable.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Common.Sync
{
    public interface IOfflineManager
    {
        bool Enabled { get; }
        void EnableOffline();
        Task DisableOfflineAsync();
    }
}
