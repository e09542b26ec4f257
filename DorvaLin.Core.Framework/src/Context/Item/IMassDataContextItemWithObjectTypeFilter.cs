/*
 * Declares object type filtering of mass data: the available types, whether the filter is valid,
 * and the filtered types. It also has methods to set or clear the filter.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Context.Item
{
    public interface IMassDataContextItemWithObjectTypeFilter : IMassDataContextItem
    {
        IReadOnlyCollection<ObjectType> AvailableFilterObjectTypes { get; }
        bool ObjectTypeFilterValid { get; }
        IReadOnlyCollection<ObjectType> FilteredObjectTypes { get; }
        void SetObjectTypeFilter(IEnumerable<ObjectType> filteredObjectTypes);
        void ClearObjectTypeFilter();
    }
}
