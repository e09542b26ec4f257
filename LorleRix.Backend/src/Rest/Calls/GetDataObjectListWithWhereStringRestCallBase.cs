/*
 * Base for list calls that add a "where-string" query parameter. WhereString is computed on each
 * read from the query filter, serialized and wrapped in parentheses, and from SearchTerm. The
 * parts are joined with AND. Subclasses set ObjectTypeForWhereString to qualify the search clause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Services.Querying.Serializers;

namespace LorleRix.Backend.Rest.Calls
{
    [QueryParameter("where-string", "{WhereString}")]
    public abstract class GetDataObjectListWithWhereStringRestCallBase : GetDataObjectListRestCallBase
    {
        private readonly IQueryFilterSerializer _queryFilterSerializer;

        public GetDataObjectListWithWhereStringRestCallBase(ITeamFilterSerializer teamFilterSerializer, IQueryFilterSerializer queryFilterSerializer) : base(teamFilterSerializer)
        {
            _queryFilterSerializer = queryFilterSerializer;
        }

        public string WhereString => CreateWhereString();

        public string SearchTerm { get; set; }
        protected string ObjectTypeForWhereString { get; set; }

        /// <summary>
        /// Blank parts are dropped. For example, filter "a=1" with search "O'Neil" and type T gives
        /// "(a=1) AND T.matchesRelevantField('O''Neil')". With neither part, the result is an empty
        /// string.
        /// </summary>
        private string CreateWhereString()
        {
            var whereStringParts = new List<string> {CreateFilterWhereString(), CreateSearchWhereString()};

            return string.Join(" AND ", whereStringParts.Where(part => !string.IsNullOrWhiteSpace(part)));
        }

        /// <summary>
        /// Parentheses keep an OR inside the filter from binding with the AND that joins it to the
        /// search clause.
        /// </summary>
        private string CreateFilterWhereString()
        {
            var filterString = _queryFilterSerializer.Serialize(Query?.Filter);

            if (string.IsNullOrWhiteSpace(filterString))
            {
                return null;
            }

            return $"({filterString})";
        }

        private string CreateSearchWhereString()
        {
            if (!string.IsNullOrWhiteSpace(SearchTerm))
            {
                // Single quotes are doubled so the term cannot close the quoted literal early.
                var escapedSearchTerm = SearchTerm.Replace("'", "''");
                return $"{ObjectTypeForWhereString}.matchesRelevantField('{escapedSearchTerm}')";
            }

            return "";
        }
    }
}
