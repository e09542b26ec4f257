/*
 * Declares an aggregation item with one ungrouped asynchronous aggregation, cancellable through a
 * token that defaults to CancellationToken.None.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Aggregation;

namespace DorvaLin.Core.Framework.Context.Item
{
    public interface IContextItemWithUngroupedAggregation :
        IContextItemWithAggregation,
        IContextItemWithChangeDetection,
        IContextItem
    {
        Task<ICoreUngroupedAggregation> AggregateUngroupedAsync(CancellationToken cancellationToken = default);
    }
}
