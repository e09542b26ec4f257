/*
 * Declares an aggregation item that offers both grouped and ungrouped asynchronous aggregation.
 * The cancellation token defaults to CancellationToken.None.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Aggregation;

namespace DorvaLin.Core.Framework.Context.Item
{
    public interface IContextItemWithGroupedAggregation :
        IContextItemWithAggregation,
        IContextItemWithChangeDetection,
        IContextItem
    {
        Task<ICoreGroupedAggregation> AggregateGroupedAsync(CancellationToken cancellationToken = default);
        Task<ICoreUngroupedAggregation> AggregateUngroupedAsync(CancellationToken cancellationToken = default);
    }
}
