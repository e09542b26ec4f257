/*
 * Declares getting, storing and removing offline files keyed by object type, GUID and a string
 * fileId.
 */
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Files.Offline
{
    public interface IOfflineRecordFileRepository
    {
        /// <summary>
        /// Lookup is synchronous, while storing and both removals are asynchronous.
        /// </summary>
        ICrossPlatformFile GetOfflineFile(ObjectTypeName objectTypeName, GUID gguid, string fileId);
        Task StoreOfflineFileAsync(ObjectTypeName objectTypeName, GUID gguid, string fileId, ICrossPlatformFile file);

        Task RemoveOfflineFilesAsync(ObjectTypeName objectTypeName, GUID gguid);
        Task RemoveAllOfflineFilesAsync();
    }
}
