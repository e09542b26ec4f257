using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Base.Session;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Files.Document.Strategy
{
    /// <summary>
    /// Document file storage strategy for read-only documents.
    /// </summary>
    public class CachingDocumentViewStorageStrategy : DocumentStorageStrategyBase, IDocumentViewStorageStrategy
    {
        private const string FOLDER_DOCUMENTCACHE = "DocumentCache";

        private readonly ISession _session;

        public CachingDocumentViewStorageStrategy(IStorageProvider storageProvider, ISession session)
            : base(storageProvider)
        {
            _session = session;
        }

        /// <summary>
        /// Each record owns one folder named by its GGUID, so deleting the folder removes every
        /// file of that record whatever its name. A folder that was never created is skipped.
        /// </summary>
        public override async Task DeleteAsync(IDataObject dataObject)
        {
            var folder = GetFolder(dataObject);

            if (await folder.ExistsAsync())
            {
                await folder.DeleteAsync(); // everything, recursive in that folder!
            }
        }

        /// <summary>
        /// Only the contents go, so the DocumentCache folder stays and every record's cached copy
        /// is cleared at once.
        /// </summary>
        public async Task ClearAsync()
        {
            // Clears the complete root folder
            await GetRootFolder().DeleteContentsAsync();
        }

        protected override ICrossPlatformFolder GetFolder(IDataObject dataObject)
        {
            // Per dataobject one folder (named by GGUID)
            return GetRootFolder().GetSubFolder(dataObject.GGUID);
        }

        private ICrossPlatformFolder GetRootFolder()
        {
            // Root folder: named 'DocumentCache'
            return _session.CacheFolder.GetSubFolder(FOLDER_DOCUMENTCACHE);
        }
    }
}
