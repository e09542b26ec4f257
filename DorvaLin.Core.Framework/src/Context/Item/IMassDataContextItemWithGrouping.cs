/*
 * Adds grouping to a mass data context item: it exposes the object type and loads values grouped
 * by one field with a chosen aggregation.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Context.Item
{
   public interface IMassDataContextItemWithGrouping : IMassDataContextItem
   {
      ObjectType ObjectType { get; }

      /// <summary>
      /// The cancellation token is nullable and defaults to null when none is given.
      /// </summary>
      Task<GroupedValueList> LoadGroupedValuesAsync(FieldName groupByField, GroupedValueAggregation aggregation,
                                                    CancellationToken? cancellationToken = null);
   }
}
