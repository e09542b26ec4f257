/*
 * Delegate for an unpaged data source that asynchronously returns data objects for a search term
 * and field names, with a nullable cancellation token.
 */
using LorleRix.DomainEntity;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Context.Item
{
    public delegate Task<IEnumerable<IDataObject>> CustomMassDataContextItemSourceDelegate(string searchTerm,
        IReadOnlyCollection<FieldName> fieldNames, CancellationToken? cancellationToken);
}
