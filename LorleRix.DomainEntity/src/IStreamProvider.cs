/*
 * Supplies a Stream asynchronously; the caller receives it through a Task.
 */
using System.IO;
using System.Threading.Tasks;

namespace LorleRix.DomainEntity
{
    public interface IStreamProvider
    {
        Task<Stream> GetStreamAsync();
    }
}
