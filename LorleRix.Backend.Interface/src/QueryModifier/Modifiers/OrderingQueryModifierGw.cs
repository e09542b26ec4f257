/*
 * Gives a query with no ordering a default sort, newest INSERTTIMESTAMP first. Any existing
 * ordering is left untouched, and the selected fields are never changed.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Interface.QueryModifier.Modifiers
{
    /// <summary>
    /// Fallback ordering
    /// </summary>
    public class OrderingQueryModifierGw : Rest.Common.Util.IQueryModifier
    {
        private static readonly IQueryOrdering _fallbackOrdering;

        static OrderingQueryModifierGw()
        {
            _fallbackOrdering = new QueryOrdering
            {
                Field = (FieldName)"INSERTTIMESTAMP",
                Direction = SortOrderDirection.Descending,
            };
        }

        public void Process(Query query, IList<string> selectedFields, ObjectTypeName objectTypeName)
        {
            if (query.OrderBy != null)
            {
                return;
            }

            // Every query without an ordering receives the same static ordering instance.
            query.OrderBy = new[] { _fallbackOrdering };
        }
    }
}
