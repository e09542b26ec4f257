/*
 * Marks a file entry as existing or as waiting to be uploaded.
 */
namespace DorvaLin.Core.Storage.OpenSync.Database.Model
{
    public enum OpenSyncFileInfoStatus
    {
        Existing,
        PendingUpload
    }
}
