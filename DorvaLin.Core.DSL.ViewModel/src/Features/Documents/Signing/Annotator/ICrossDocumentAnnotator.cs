/*
 * Declares a disposable annotator that checks editability, adds signatures to pages by index and
 * saves to a target file.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing.Annotator
{
    public interface ICrossDocumentAnnotator : IDisposable
    {
        Task<bool> IsEditableAsync();

        Task AddSignatureAsync(int pageIndex, DocumentSignature signature);

        Task SaveAsync(ICrossPlatformFile targetFile);
    }
}
