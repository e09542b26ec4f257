/*
 * Exposes one record-file repository built over the given storage item repository. Clearing all
 * offline files passes the work on to that repository.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Files.Offline
{
    public class OfflineFileRepository : IOfflineFileRepository
    {
        public IOfflineRecordFileRepository RecordFiles { get; }

        public OfflineFileRepository(IStorageItemRepository storageItemRepository)
        {
            RecordFiles = new OfflineRecordFileRepository(storageItemRepository);
        }

        public async Task RemoveAllOfflineFilesAsync()
        {
            await RecordFiles.RemoveAllOfflineFilesAsync();
        }
    }
}
