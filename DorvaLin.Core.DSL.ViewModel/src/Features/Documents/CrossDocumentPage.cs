/*
 * Immutable pairing of a zero-based page index with the image file rendered for that page.
 */
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Features.Documents {
    public class CrossDocumentPage : ICrossDocumentPage {
        public int PageIndex { get; }
        public ICrossPlatformFile ImageFile { get; }

        public CrossDocumentPage(ICrossPlatformFile imageFile, int pageIndex) {
            ImageFile = imageFile;
            PageIndex = pageIndex;
        }
    }
}
