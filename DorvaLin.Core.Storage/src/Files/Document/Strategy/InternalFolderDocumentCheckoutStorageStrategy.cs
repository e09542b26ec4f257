/*
 * Stores checked-out document files in one folder per data object, named by its GGUID, inside
 * DocumentCheckout under the session's data folder. The base class builds the file name within
 * that folder. Deleting removes the whole per-object folder.
 */
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Base.Session;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Files.Document.Strategy
{
    /// <summary>
    /// Document file storage strategy for checked-out documents.
    /// </summary>
    public class InternalFolderDocumentCheckoutStorageStrategy : DocumentStorageStrategyBase, IDocumentCheckoutStorageStrategy
    {
        private const string FOLDER_CHECKOUT = "DocumentCheckout";

        /// <summary>
        /// Supplies DataFolder, the root under which all checkout folders are created.
        /// </summary>
        private readonly ISession _session;

        public InternalFolderDocumentCheckoutStorageStrategy(IStorageProvider storageProvider, ISession session)
            : base(storageProvider)
        {
            _session = session;
        }

        public override async Task DeleteAsync(IDataObject dataObject)
        {
            var folder = GetFolder(dataObject);

            // Skips the delete when the object has no folder, for example when it was never
            // checked out.
            if (await folder.ExistsAsync())
            {
                await folder.DeleteAsync(); // everything, recursive in that folder!
            }
        }

        protected override ICrossPlatformFolder GetFolder(IDataObject dataObject)
        {
            // InternalFolder(DataFolder)/DocumentCheckout/[DataObjectGUID]
            var folder = _session.DataFolder
                .GetSubFolder(FOLDER_CHECKOUT)
                .GetSubFolder(dataObject.GGUID);
            return folder;
        }
    }
}
