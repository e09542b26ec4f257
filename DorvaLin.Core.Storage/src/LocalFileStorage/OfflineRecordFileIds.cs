/*
 * Fixed file names used inside each record's offline folder, for example for migrated documents
 * and product images.
 */
namespace DorvaLin.Core.Storage.LocalFileStorage
{
    public class OfflineRecordFileIds
    {
        public const string DocumentFileId = "0";
        public const string EMailBodyId = "BODY";
        public const string ProductImageFileId = "IMAGE";
    }
}
