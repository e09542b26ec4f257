using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.Backend;

namespace DorvaLin.Core.Storage.Files.Resources
{
    /// <summary>
    /// A file unit that represents a resource which has a local storage and should be downloaded and synchronised with the backend.
    /// </summary>
    public interface IResourceFile
    {
        /// <summary>
        /// The backend is passed in so the file can be downloaded when needed. The token defaults
        /// to none.
        /// </summary>
        Task<ICrossPlatformFile> GetStorageFileAsync(IBackend backend, CancellationToken cancellationToken = default);
    }
}
