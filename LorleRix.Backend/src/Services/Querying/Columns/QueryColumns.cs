/*
 * Collects select columns in insertion order and creates the backing list only on the first Add.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Querying.Columns
{
    public class QueryColumns : IQueryColumns
    {
        private List<IQueryColumn> _columns;

        /// <summary>
        /// Zero both before any Add and after Clear.
        /// </summary>
        public int Count => _columns?.Count ?? 0;

        public bool ContainsField(FieldName fieldName)
        {
            return _columns != null && _columns.Any(column =>
            {
                var fieldColumn = column as IQueryFieldColumn;
                // Only field columns match; a function column over the same field does not count.
                return fieldColumn != null && fieldColumn.FieldName == fieldName;
            });
        }

        public void Add(IQueryColumn queryColumn)
        {
            if (_columns == null)
            {
                _columns = new List<IQueryColumn>();
            }

            // Null columns from the QueryColumn factories are dropped, though the list still gets
            // created.
            if (queryColumn != null)
            {
                _columns.Add(queryColumn);
            }
        }

        public void Clear()
        {
            _columns?.Clear();
        }

        public IEnumerator<IQueryColumn> GetEnumerator()
        {
            // Returns an empty enumerator while the list has never been created.
            return _columns?.GetEnumerator() == null
                ? Enumerable.Empty<IQueryColumn>().GetEnumerator()
                : _columns.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
