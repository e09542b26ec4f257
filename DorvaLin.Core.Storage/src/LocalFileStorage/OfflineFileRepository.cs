/*
 * Groups the record-file and resource repositories, both built over the same storage item
 * repository. RemoveAllOfflineFilesAsync empties record files first and then resources, so if the
 * first step throws, resources are left untouched.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.LocalFileStorage
{
    public class OfflineFileRepository : IOfflineFileRepository
    {
        public IOfflineRecordFileRepository RecordFiles { get; }
        public IOfflineResourceRepository Resources { get; }

        public OfflineFileRepository(IStorageItemRepository storageItemRepository)
        {
            RecordFiles = new OfflineRecordFileRepository(storageItemRepository);
            Resources = new OfflineResourceRepository(storageItemRepository);
        }

        public async Task RemoveAllOfflineFilesAsync()
        {
            await RecordFiles.RemoveAllOfflineFilesAsync();
            await Resources.RemoveAllOfflineFilesAsync();
        }
    }
}
