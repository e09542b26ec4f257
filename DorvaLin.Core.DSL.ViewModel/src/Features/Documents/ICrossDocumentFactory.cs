/*
 * Declares a file support check and creation of a document from a file.
 */
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Features.Documents
{
    public interface ICrossDocumentFactory
    {
        bool SupportsFile(ICrossPlatformFile documentFile);

        ICrossDocument Create(ICrossPlatformFile documentFile);
    }
}
