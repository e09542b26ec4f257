/*
 * Fills in a default ordering only when the request gives none. A null ordering list is replaced
 * by the subclass's fallback, while any supplied list, even an empty one, passes through
 * unchanged.
 */
using System.Collections.Generic;
using LorleRix.Backend.Services.Querying.Columns;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Services.Querying.Modifiers.Items
{
    public abstract class OrderingQueryModifierBase : IQueryOrderingModifier
    {
        public IReadOnlyList<IQueryOrdering> ProcessOrdering(IReadOnlyList<IQueryOrdering> queryOrderBy, IQueryColumns queryColumns, ObjectTypeName objectTypeName)
        {
            return queryOrderBy ?? GetFallbackOrdering(queryColumns, objectTypeName);
        }

        protected abstract IReadOnlyList<IQueryOrdering> GetFallbackOrdering(IQueryColumns queryColumns, ObjectTypeName objectTypeName);
    }
}
