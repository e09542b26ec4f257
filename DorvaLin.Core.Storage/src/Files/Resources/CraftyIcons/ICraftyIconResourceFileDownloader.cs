/*
 * Declares an internal asynchronous download of one icon resource file through an IBackend,
 * returning a bool.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;

namespace DorvaLin.Core.Storage.Files.Resources.CraftyIcons
{
    internal interface ICraftyIconResourceFileDownloader
    {
        Task<bool> DownloadAsync(IBackend backend, ICraftyIconResourceFile resourceFile, CancellationToken cancellationToken);
    }
}
