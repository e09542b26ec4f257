/*
 * Supplies a stream provider whose GetStreamAsync hands back null rather than a task, so it
 * carries no image data.
 */
using System.IO;
using System.Threading.Tasks;
using VelreRa.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.Stream
{
    using Stream = System.IO.Stream;

    public class DeleteImageStreamProvider : IStreamProvider
    {
        public Task<Stream> GetStreamAsync()
        {
            return null;
        }
    }
}
