/*
 * Extends IResourceFile with members for the icon, a storage path, an existence check and writing
 * from a Stream.
 */
using System.Threading.Tasks;
using System.IO;
using DorvaLin.Core.DSL.Model.Resources;
using System.Threading;
using VelreRa.Storage;
using LorleRix.Backend;


namespace DorvaLin.Core.Storage.Files.Resources.CraftyIcons
{
    public interface ICraftyIconResourceFile : IResourceFile
    {
        /// <summary>
        /// These four members are internal, so outside this assembly only the inherited
        /// GetStorageFileAsync is visible.
        /// </summary>
        internal CrossCraftyIcon Icon { get; }
        internal string StorageFilePath { get; }
        internal Task<bool> ExistsAsync();
        internal Task WriteAsync(Stream sourceStream, CancellationToken cancellationToken = default);
    }
}
