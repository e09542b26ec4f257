/*
 * Read-only list of table columns that passes count, indexing and enumeration on to the list given
 * at construction; it keeps that list by reference, so it is not a snapshot.
 */
using System.Collections;
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    public class TableColumns : IReadOnlyList<ITableColumn>
    {
        private readonly IReadOnlyList<ITableColumn> _columns;

        public int Count => _columns.Count;
        public ITableColumn this[int index] => _columns[index];

        public TableColumns(IReadOnlyList<ITableColumn> columns)
        {
            _columns = columns;
        }

        public IEnumerator<ITableColumn> GetEnumerator() => _columns.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
