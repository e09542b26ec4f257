/*
 * Declares a delegate that asynchronously produces a Stream on demand, one task per call.
 */
using System.IO;
using System.Threading.Tasks;

namespace LorleRix.Backend.Http
{
    public delegate Task<Stream> EntityStreamProvider();
}
