/*
 * Declares a single asynchronous Run that takes an optional, nullable cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
	public interface ISynchronizer
	{
		Task Run(CancellationToken? cancellationToken);
	}
}
