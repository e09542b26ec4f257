/*
 * Base for list requests that pass fields, filtering, ordering and the team filter as query-string
 * text. Subclasses supply the path and the object type, callers set the properties, and each
 * string property is rebuilt from them whenever it is read. The where-string combines the
 * serialized Query filter, the search term and the smart tags, using the three serializers
 * supplied to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Tagging;

namespace LorleRix.Backend.Rest.Calls
{
    [QueryParameter("page", "{Page}")]
    [QueryParameter("entries-per-page", "{EntriesPerPage}")]
    [QueryParameter("fields", "{FieldsString}")]
    [QueryParameter("where-string", "{WhereString}")]
    [QueryParameter("order-by", "{OrderByString}")]
    [QueryParameter("team-filter", "{TeamFilterString}")]
    public abstract class GetDataObjectListRestCallBase : XrmRestCall<DataObjectList>
    {
        private readonly IQueryFilterSerializer _queryFilterSerializer;
        private readonly ISmartTagFilterSerializer _smartTagFilterSerializer;
        private readonly ITeamFilterSerializer _teamFilterSerializer;

        protected GetDataObjectListRestCallBase(IQueryFilterSerializer queryFilterSerializer,
            ITeamFilterSerializer teamFilterSerializer, ISmartTagFilterSerializer smartTagFilterSerializer,
            ObjectTypeName objectTypeName)
        {
            ObjectTypeName = objectTypeName;
            _queryFilterSerializer = queryFilterSerializer;
            _teamFilterSerializer = teamFilterSerializer;
            _smartTagFilterSerializer = smartTagFilterSerializer;
        }

        public ObjectTypeName ObjectTypeName { get; }

        public IReadOnlyCollection<FieldName> Fields { get; set; }

        public Query Query { get; set; }

        public string SearchTerm { get; set; }

        public IReadOnlyCollection<SmartTag> SmartTags { get; set; }

        /// <summary>
        /// Paging defaults to page 1 with 100 entries per page.
        /// </summary>
        public int Page { get; set; } = 1;

        public int EntriesPerPage { get; set; } = 100;

        public string FieldsString => BuildFieldsString();
        public string WhereString => BuildWhereString();
        public string OrderByString => BuildOrderByString();
        public string TeamFilterString => BuildTeamFilterString();

        private string BuildFieldsString()
        {
            // A null field list gives null, so the parameter has no value, while an empty
            // collection gives an empty string.
            if (Fields == null)
            {
                return null;
            }

            return string.Join(",", Fields);
        }

        private string BuildWhereString()
        {
            // Blank parts are dropped and each remaining part is wrapped in parentheses, so two
            // parts a and b give "(a) AND (b)".
            string whereString = string.Join(" AND ", GetWhereParts()
                .Where(part => !string.IsNullOrWhiteSpace(part)).Select(part => "(" + part + ")"));

            // With no non-blank parts the where-string is null rather than empty.
            return !string.IsNullOrEmpty(whereString) ? whereString : null;
        }

        private string BuildOrderByString()
        {
            string GetOrderByString(IQueryOrdering ordering)
            {
                var order = "";
                // Only descending adds a suffix, so Name descending gives "Name DESC" and Name
                // ascending gives plain "Name".
                if (ordering.Direction == SortOrderDirection.Descending)
                {
                    order = " DESC";
                }

                return $"{ordering.Field}{order}";
            }

            if (Query?.OrderBy == null)
            {
                return null;
            }

            return string.Join(",", Query.OrderBy.Select(GetOrderByString));
        }

        private string BuildTeamFilterString()
        {
            if (Query?.TeamFilter == null)
            {
                return null;
            }

            return _teamFilterSerializer.Serialize(Query.TeamFilter);
        }


        private IEnumerable<string> GetWhereParts()
        {
            if (Query?.Filter != null)
            {
                yield return _queryFilterSerializer.Serialize(Query?.Filter, null, ObjectTypeName);
            }

            if (!string.IsNullOrEmpty(SearchTerm))
            {
                // Single quotes in the search term are doubled, so it's becomes
                // matchesRelevantField('it''s').
                yield return $"{ObjectTypeName}.matchesRelevantField('{SearchTerm.Replace("'", "''")}')";
            }

            // Smart tags add a part only when the collection is non-null and non-empty.
            if (SmartTags?.Any() == true)
            {
                yield return _smartTagFilterSerializer.Serialize(ObjectTypeName, SmartTags);
            }
        }
    }
}
