/*
 * Source that supplies a stream asynchronously on request.
 */
using System.IO;
using System.Threading.Tasks;

namespace VelreRa.Data
{
	public interface IStreamProvider
	{
		Task<Stream> GetStreamAsync();
	}
}
