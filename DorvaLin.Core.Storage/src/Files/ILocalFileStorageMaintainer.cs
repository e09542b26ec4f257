/*
 * Declares two asynchronous maintenance passes, one global and one per session.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Files
{
    public interface ILocalFileStorageMaintainer
    {
        Task MaintainGlobalAsync();
        Task MaintainSessionAsync();
    }
}
