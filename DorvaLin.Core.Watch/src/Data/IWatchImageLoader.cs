/*
 * Declares asynchronous loading of icon bytes, keyed either by an app id or by an object type,
 * with an optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Watch.Data
{
    public interface IWatchImageLoader
    {
        Task<byte[]> LoadAppIconAsync(string appId, CancellationToken? cancellationToken = null);

        Task<byte[]> LoadObjectTypeIconAsync(ObjectType objectType, CancellationToken? cancellationToken = null);
    }
}
