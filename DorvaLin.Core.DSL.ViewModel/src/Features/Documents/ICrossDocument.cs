/*
 * Declares a document over a file with a format, an async page count and async page access by
 * index.
 */
using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Features.Documents
{
    public interface ICrossDocument
    {
        CrossDocumentFormat Format { get; }

        ICrossPlatformFile File { get; }

        Task<int> GetPageCountAsync();

        Task<ICrossDocumentPage> GetPageAsync(int pageIndex);
    }
}
