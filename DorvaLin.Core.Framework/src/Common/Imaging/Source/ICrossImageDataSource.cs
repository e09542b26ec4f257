/*
 * Internal image source that supplies its raw data as a stream asynchronously, with an optional
 * cancellation token.
 */
using System.IO;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Imaging.Source {
    internal interface ICrossImageDataSource : ICrossImageSource {
        Task<Stream> GetDataAsync(System.Threading.CancellationToken? cancellationToken = null);
    }
}
