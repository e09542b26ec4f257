/*
 * Declares paged, query-based mass data that can also load mass data for given field names. By
 * default it loads page 1 with 100 entries per page, no additional query and no cancellation.
 */
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.Framework.Context.Item
{
	public interface IMassDataContextItemWithStatelessLoading :
        IContextItemWithObjectType, IMassDataContextItemWithPaging, IMassDataContextItemWithQuery
    {
        Task<ICoreMassData> LoadMassDataAsync(IReadOnlyCollection<FieldName> fieldNames, int page = 1,
            int pageSize = 100, Query additionalQuery = null, CancellationToken cancellationToken = default);
    }
}
