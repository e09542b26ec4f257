/*
 * Splits storage upkeep into an asynchronous global pass and a per-session pass.
 */
namespace DorvaLin.CrossApp.Core.Session.Storage
{
    using System.Threading.Tasks;

    public interface ISessionStorageMaintainer
    {
        Task MaintainGlobalAsync();

        Task MaintainSessionAsync();
    }
}
