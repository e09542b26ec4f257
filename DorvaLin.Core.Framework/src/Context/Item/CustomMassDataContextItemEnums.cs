/*
 * Delegate for a paged data source that asynchronously returns data objects for a search term,
 * page index, entries per page and field names. The cancellation token is nullable, so callers may
 * pass none.
 */
using LorleRix.DomainEntity;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Context.Item
{
    public delegate Task<IEnumerable<IDataObject>> CustomMassDataContextItemPageableSourceDelegate(string searchTerm,
        int pageIndex, int entriesPerPage, IReadOnlyCollection<FieldName> fieldNames, CancellationToken? cancellationToken);
}
