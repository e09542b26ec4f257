/*
 * Fallback ordering that sorts by insert timestamp, newest first, for every object type and every
 * set of columns.
 */
using System.Collections.Generic;
using LorleRix.Backend.Services.Querying.Columns;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Services.Querying.Modifiers.Items
{
    public class OrderingQueryModifierGw : OrderingQueryModifierBase
    {
        protected override IReadOnlyList<IQueryOrdering> GetFallbackOrdering(IQueryColumns queryColumns, ObjectTypeName objectTypeName)
        {
            return FallbackOrdering;
        }

        /// <summary>
        /// A single static array is shared, so every call returns the same instance.
        /// </summary>
        private static readonly IQueryOrdering[] FallbackOrdering =
        {
            new QueryOrdering
            {
                Field = FieldNames.InsertTimestamp,
                Direction = SortOrderDirection.Descending
            }
        };
    }
}
