/*
 * Holds a read-only snapshot of a table's sort criteria and an IsCustom flag; the header renderer
 * combines that flag with Count to decide whether to highlight a column.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    public class TableColumnOrderingCollection : IReadOnlyList<TableColumnOrdering>
    {
        private readonly TableColumnOrdering[] _orderings;

        public bool IsCustom { get; }

        public int Count => _orderings.Length;

        public TableColumnOrdering this[int index] => _orderings[index];

        public TableColumnOrderingCollection(IEnumerable<TableColumnOrdering> orderings, bool isCustom)
        {
            // The input is copied to an array, so later changes to the source sequence don't show
            // through, and null input gives an empty collection.
            _orderings = orderings?.ToArray() ?? System.Array.Empty<TableColumnOrdering>();
            IsCustom = isCustom;
        }

        public IEnumerator<TableColumnOrdering> GetEnumerator() => _orderings.AsEnumerable().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
