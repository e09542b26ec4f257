/*
 * Offline copies fall into two groups. Record files are keyed by object type name, GUID and file
 * id. Resources are app icons and object-type icons keyed by size. Each group, like the parent
 * repository, can remove all of its own files.
 */
using VelreRa.Storage;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.LocalFileStorage
{
    public interface IOfflineFileRepository
    {
        IOfflineRecordFileRepository RecordFiles { get; }

        IOfflineResourceRepository Resources { get; }

        Task RemoveAllOfflineFilesAsync();
    }

    public interface IOfflineRecordFileRepository
    {
        /// <summary>
        /// Returns a file handle synchronously, while storing and removing files are asynchronous.
        /// </summary>
        ICrossPlatformFile GetOfflineFile(ObjectTypeName objectTypeName, GUID gguid, string fileId);

        Task StoreOfflineFileAsync(ObjectTypeName objectTypeName, GUID gguid, string fileId, ICrossPlatformFile file);

        Task RemoveOfflineFilesAsync(ObjectTypeName objectTypeName, GUID gguid);

        Task RemoveAllOfflineFilesAsync();
    }

    public interface IOfflineResourceRepository
    {
        ICrossPlatformFile GetAppIcon(string appId, int width, int height);

        ICrossPlatformFile GetObjectTypeIcon(ObjectTypeIconType iconType, ObjectTypeName objectTypeName, string subType, int width, int height);

        Task RemoveAllOfflineFilesAsync();
    }
}
