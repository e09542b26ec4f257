/*
 * Chooses a fallback ordering by object type and by the requested columns. Addresses sort by name
 * and then christian name, queries that include the keyword column sort by keyword, and all others
 * sort by insert timestamp, newest first.
 */
using System.Collections.Generic;
using LorleRix.Backend.Services.Querying.Columns;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Services.Querying.Modifiers.Items
{
    public class OrderingQueryModifierOpen : OrderingQueryModifierBase
    {
        protected override IReadOnlyList<IQueryOrdering> GetFallbackOrdering(IQueryColumns queryColumns, ObjectTypeName objectTypeName)
        {
            // The address check comes first, so an address query sorts by name even when keyword
            // is among its columns.
            if (objectTypeName == ObjectTypeNames.Address)
            {
                return AddressOrdering;
            }

            if (queryColumns.ContainsField(FieldNames.Keyword))
            {
                return KeywordOrdering;
            }

            return FallbackOrdering;
        }
        
        /// <summary>
        /// Both fields sort ascending, and christian name only breaks ties between equal names.
        /// </summary>
        private static readonly IQueryOrdering[] AddressOrdering =
        {
            new QueryOrdering
            {
                Field = FieldNames.Address.Name,
                Direction = SortOrderDirection.Ascending
            },
            new QueryOrdering
            {
                Field = FieldNames.Address.ChristianName,
                Direction = SortOrderDirection.Ascending
            }
        };

        private static readonly IQueryOrdering[] KeywordOrdering =
        {
            new QueryOrdering
            {
                Field = FieldNames.Keyword,
                Direction = SortOrderDirection.Ascending
            }
        };

        /// <summary>
        /// Each ordering is a static array and is returned as the same instance on every call.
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
