/*
 * Adds custom ordering to ordered mass data: whether it is available, with a change event, and
 * whether one is set. Reordering by a list of query orderings runs asynchronously.
 */
using LorleRix.DomainEntity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.Framework.Context.Item
{
	public interface IMassDataContextItemWithCustomOrdering : IMassDataContextItemWithOrdering
    {
        bool CustomOrderingAvailable { get; }
        event EventHandler CustomOrderingAvailableChanged;

        bool CustomOrderingSet { get; }

        Task ReorderCustomAsync(IReadOnlyList<IQueryOrdering> customOrdering);
    }
}
