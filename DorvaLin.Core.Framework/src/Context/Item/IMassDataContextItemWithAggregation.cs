/*
 * Declares asynchronous aggregation over a mass data item with an object type. An aggregation
 * function is applied to one field, either ungrouped, grouped by one field, or grouped by a list
 * of group definitions. Every overload takes a cancellation token that defaults to
 * CancellationToken.None.
 */
using LorleRix.DomainEntity;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Aggregation;

namespace DorvaLin.Core.Framework.Context.Item
{
    public interface IMassDataContextItemWithAggregation : IMassDataContextItemWithObjectType
    {
        Task<ICoreUngroupedAggregation> LoadAggregationAsync(FieldName aggregationFieldName,
            DSL.Model.Data.AggregationFunction function, CancellationToken cancellationToken = default);
        Task<ICoreGroupedAggregation> LoadGroupedAggregationAsync(FieldName aggregationFieldName,
            DSL.Model.Data.AggregationFunction function, FieldName groupByFieldName,
            CancellationToken cancellationToken = default);
        Task<ICoreGroupedAggregation> LoadGroupedAggregationAsync(FieldName aggregationFieldName,
            DSL.Model.Data.AggregationFunction function, IReadOnlyList<DSL.Model.Data.AggregationGroupDefinition> aggregationGroups,
            CancellationToken cancellationToken = default);
    }
}
