/*
 * Exposes the per-record offline file repository and an asynchronous removal of all offline files.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Files.Offline
{
    public interface IOfflineFileRepository
    {
        IOfflineRecordFileRepository RecordFiles { get; }

        Task RemoveAllOfflineFilesAsync();
    }
}
