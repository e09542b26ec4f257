/*
 * Extends the document storage strategy with an asynchronous ClearAsync.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Files.Document.Strategy
{
    public interface IDocumentViewStorageStrategy : IDocumentStorageStrategy
    {
        Task ClearAsync();
    }
}
