using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Common.Sync
{
    /// <summary>
    /// A synchronizer consumes the upload/download endpoints from the backend and stores the data in the local storage
    /// </summary>
    public interface ISynchronizer
    {
        /// <summary>
        /// The token is nullable and has no default, so callers must pass it explicitly.
        /// </summary>
        Task Run(CancellationToken? cancellationToken);
    }
}
