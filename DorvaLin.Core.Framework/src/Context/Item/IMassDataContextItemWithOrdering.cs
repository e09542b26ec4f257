/*
 * Declares a mass data item that exposes its list of query orderings and an event raised when it
 * changes.
 */
using LorleRix.DomainEntity.Query;
using System;
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Context.Item
{
    public interface IMassDataContextItemWithOrdering : IMassDataContextItem
    {
        IReadOnlyList<IQueryOrdering> Ordering { get; }
        event EventHandler OrderingChanged;
    }
}
