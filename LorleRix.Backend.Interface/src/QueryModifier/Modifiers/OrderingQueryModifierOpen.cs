/*
 * Makes sure every query has an ordering and that each ordered field is among the selected fields.
 * An existing OrderBy is kept. Otherwise ADDRESS sorts by NAME, then CHRISTIANNAME, and other
 * types sort by KEYWORD when it is already selected, else newest INSERTTIMESTAMP first.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Interface.QueryModifier.Modifiers
{
    /// <summary>
    /// Fallback ordering
    /// </summary>
    public class OrderingQueryModifierOpen : Rest.Common.Util.IQueryModifier
    {
        private static readonly IQueryOrdering[] _addressOrdering;
        private static readonly IQueryOrdering _keywordOrdering;
        private static readonly IQueryOrdering _fallbackOrdering;

        static OrderingQueryModifierOpen()
        {
            _addressOrdering = new[]
            {
                new QueryOrdering
                {
                    Field = (FieldName)"NAME",
                    Direction = SortOrderDirection.Ascending,
                },
                new QueryOrdering
                {
                    Field = (FieldName)"CHRISTIANNAME",
                    Direction = SortOrderDirection.Ascending,
                },
            };

            _keywordOrdering = new QueryOrdering
            {
                Field = (FieldName)"KEYWORD",
                Direction = SortOrderDirection.Ascending,
            };

            _fallbackOrdering = new QueryOrdering
            {
                Field = (FieldName)"INSERTTIMESTAMP",
                Direction = SortOrderDirection.Descending,
            };
        }

        public void Process(Query query, IList<string> selectedFields, ObjectTypeName objectTypeName)
        {
            var orderings = query.OrderBy ?? GetFallbackOrdering(selectedFields, objectTypeName);
            // Ordered fields are added to the selection, presumably so the backend can sort by
            // them. Fields already present are not added twice.
            foreach (var field in orderings.Select(order => order.Field))
            {
                if (!selectedFields.Contains(field))
                {
                    selectedFields.Add(field);
                }
            }

            // Fallback orderings are the shared static instances or arrays wrapping them, so one
            // query's OrderBy shares them with other queries.
            query.OrderBy = orderings;
        }

        private IQueryOrdering[] GetFallbackOrdering(IList<string> selectedFields,
            ObjectTypeName objectTypeName)
        {
            if ((string)objectTypeName == "ADDRESS")
            {
                return _addressOrdering;
            }

            // KEYWORD is chosen only when the caller selected it. For example, without KEYWORD
            // selected, INSERTTIMESTAMP is used and then added to the selection.
            return selectedFields.Contains(_keywordOrdering.Field) ? new[] { _keywordOrdering } : new[] { _fallbackOrdering };
        }
    }
}
