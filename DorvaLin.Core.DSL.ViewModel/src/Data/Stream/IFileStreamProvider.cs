/*
 * Describes a file's stream with its MIME type and extension, its size read asynchronously, and
 * whether it holds an image.
 */
using LorleRix.DomainEntity;
using VelreRa.Data;
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Data.Stream
{
    public interface IFileStreamProvider : IStreamProviderWithMimeType, IStreamProvider
    {
        string Extension { get; }

        Task<long> GetSizeAsync();

        bool ContainsImage { get; }
    }
}
