/*
 * Stores checked-out documents in the storage provider's public folder. Each document is found by
 * a file name that AssembleFilename builds from the data object, and deleting uses the same
 * lookup.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.LocalFileStorage.Document.Strategy
{
    public class PublicFolderDocumentCheckoutStorageStrategy : DocumentStorageStrategyBase, IDocumentCheckoutStorageStrategy
    {
        private readonly IStorageProvider _storageProvider;

        public bool UsesPublicFolder => true;

        public PublicFolderDocumentCheckoutStorageStrategy(IStorageProvider storageProvider)
        {
            _storageProvider = storageProvider;
        }

        public override ICrossPlatformFile GetFile(IDataObject dataObject)
        {
            string fileName = AssembleFilename(dataObject);
            return _storageProvider.PublicFolder.GetFile(fileName);
        }

        public override async Task DeleteAsync(IDataObject dataObject)
        {
            var file = GetFile(dataObject);
            // The existence check means deleting a document that was never stored does nothing.
            if (await file.ExistsAsync())
                await file.DeleteAsync();
        }
    }
}
