/*
 * Declares one document page: its index and an image file.
 */
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Features.Documents
{
    public interface ICrossDocumentPage
    {
        int PageIndex { get; }

        ICrossPlatformFile ImageFile { get; }
    }
}
