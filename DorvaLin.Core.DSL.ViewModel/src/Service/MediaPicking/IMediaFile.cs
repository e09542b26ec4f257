/*
 * A picked media file with path, MIME type and readable stream; as an IDisposable it must be
 * disposed.
 */
using System.IO;
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Service.MediaPicking
{
    public interface IMediaFile : System.IDisposable
    {
        string Path { get; }

        string MimeType { get; }

        Task<Stream> GetStreamAsync();
    }
}
