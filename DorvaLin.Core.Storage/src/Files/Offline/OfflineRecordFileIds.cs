/*
 * Constant file identifiers for offline record files: an e-mail body, a product image and a
 * document.
 */
namespace DorvaLin.Core.Storage.Files.Offline
{
    public class OfflineRecordFileIds
    {
        public const string EMailBodyId = "BODY";
        public const string ProductImageFileId = "IMAGE";
        public const string DocumentFileId = "0";
    }
}
