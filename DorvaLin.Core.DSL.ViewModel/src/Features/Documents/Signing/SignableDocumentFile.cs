/*
 * Links a signing document's data object to a PDF in a freshly named folder under the
 * signed-documents folder, with a second PDF next to it for display. CreateEditingFileAsync copies
 * the stored document onto the display file, so the stored file has to exist before that call and
 * before the display file is read.
 */
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Storage.Files;
using DorvaLin.Core.Storage.Files.Document;
using DorvaLin.Core.Storage.Files.Document.Strategy;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing
{
    public class SignableDocumentFile : DocumentFile
    {
        public ICrossPlatformFile DisplayFile { get; }


        public SignableDocumentFile(IStorageItemRepository storageItemRepository, IDataObject dataObject) : base(dataObject, new SignableDocumentStorageStrategy(storageItemRepository))
        {
            // The display file sits in the same folder as File under a fixed name.
            DisplayFile = File.Folder.GetFile("displayDocument.pdf", new ContentType("application/pdf"));
        }


        public async Task CreateEditingFileAsync()
        {
            await File.CopyToAsync(DisplayFile).ConfigureAwait(false);
        }


        private class SignableDocumentStorageStrategy : IDocumentStorageStrategy
        {
            private readonly ICrossPlatformFile _file;


            public SignableDocumentStorageStrategy(IStorageItemRepository storageItemRepository)
            {
                // The folder name is generated once per strategy, so each SignableDocumentFile
                // gets a folder of its own; GetFile and DeleteAsync ignore the data object and
                // always use this one file.
                _file = storageItemRepository.SignedDocumentsFolder.GetSubFolder((string)GUID.Generate()).GetFile("document.pdf", new ContentType("application/pdf"));
            }


            public ICrossPlatformFile GetFile(IDataObject dataObject)
            {
                return _file;
            }


            public async Task DeleteAsync(IDataObject dataObject)
            {
                await _file.DeleteAsync().ConfigureAwait(false);
            }
        }
    }
}
