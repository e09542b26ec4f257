/*
 * Runs a dossier as an SQL statement sent by POST to the query path and reads the answer as a
 * DossierDataObjectList. The POST attribute names PostBody as the source of the body. Reading
 * PostBody builds a JSON object whose only member, "query", holds SQL produced by a select builder
 * from the injected factory. The builder is created and configured on the first read and kept
 * afterwards. Paging and the private foreign records switch travel as query parameters instead of
 * inside the SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.Backend.Services.Querying.SqlBuilder;
using LorleRix.Backend.Services.Querying.SqlBuilder.Select;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Rest.Calls
{
    /// <summary>
    /// Rest Call um ein Dossier mit POST auszuführen
    /// </summary>
    [RestPath("query")]
    [HttpMethodPost("PostBody")]
    [HttpHeader("Content-Type", "application/json")]
    [QueryParameter("entries-per-page", "{EntriesPerPage}")]
    [QueryParameter("page", "{Page}")]
    [QueryParameter("include-private-foreignrecords", "{IncludePrivateForeignRecords}")]
    public class GetDossierQueryRestCall : XrmRestCall<DossierDataObjectList>
    {
        /// <summary>
        /// This is the fallback sort, newest first by the dossier sort date, used whenever the
        /// caller gives no ordering.
        /// </summary>
        private static readonly IQueryOrdering[] DefaultOrderBy = 
        {
            new QueryOrdering { Field = FieldNames.Dossier.SortDate, Direction = SortOrderDirection.Descending }
        };
        private readonly ISqlQueryBuilderFactory _sqlQueryBuilderFactory;
        private readonly ObjectTypeName _sourceObjectType;
        private readonly GUID _sourceGuid;
        /// <summary>
        /// Stays null until the first SQL build and is reused from then on, so SearchTerm,
        /// ObjectTypes and OrderBy must be set before the body is first read.
        /// </summary>
        private ISqlSelectQueryBuilder _queryBuilder;
        public IEnumerable<ObjectTypeName> ObjectTypes { get; set; }
        public bool ExcludePrivateForeignRecords { get; set; }
        /// <summary>
        /// Inverts the flag for the server: excluding sends include-private-foreign-records=false,
        /// and not excluding yields an empty string.
        /// </summary>
        public string IncludePrivateForeignRecords => ExcludePrivateForeignRecords ? "false" : string.Empty;
        public IEnumerable<IQueryOrdering> OrderBy { get; set; }
        /// <summary>
        /// Defaults mean a call with no paging settings asks for page 1 with 100 entries per page.
        /// </summary>
        public int? EntriesPerPage { get; set; } = 100;
        public int Page { get; set; } = 1;
        public string SearchTerm { get; set; } = string.Empty;

        private JObject PostBody => CreateQueryObject();

        public GetDossierQueryRestCall(ISqlQueryBuilderFactory sqlQueryBuilderFactory, ObjectTypeName sourceObjectType, GUID sourceObjectGuid)
        {
            _sqlQueryBuilderFactory = sqlQueryBuilderFactory;
            _sourceObjectType = sourceObjectType;
            // Only the AsHexadecimal form of the source GUID is stored, and that form is what the
            // dossier select receives.
            _sourceGuid = sourceObjectGuid.AsHexadecimal;
        }

        internal JObject CreateQueryObject()
        {
            return new JObject { { "query", CreateSqlQuery() } };
        }

        private string CreateSqlQuery()
        {
            if (_queryBuilder == null)
            {
                _queryBuilder = _sqlQueryBuilderFactory.CreateDossierSelect(_sourceObjectType, _sourceGuid, ObjectTypes);
                // The builder selects all distinct columns, applies the search term, turns off the
                // default filter and uses a team filter covering all records accessible for the
                // source type.
                _queryBuilder
                    .SelectField("*")
                    .WithDistinct(true)                 
                    .WithSearchTerm(SearchTerm)
                    .WithNoDefaultFilter()
                    .WithTeamFilter(TeamFilter.CreateAllAccessible(_sourceObjectType))
                    .WithOrdering(CreateOrderBy());
            }

            // Build runs on every read of PostBody, but with the cached builder its configuration
            // does not change between reads.
            return _queryBuilder.Build().Sql;
        }

        private IQueryOrdering[] CreateOrderBy()
        {
            IQueryOrdering[] usedOrders = OrderBy?.ToArray();

            // A null OrderBy and an empty one are treated the same. For example, passing an empty
            // list falls back to the single descending SortDate ordering.
            return usedOrders == null || !usedOrders.Any()
                ? DefaultOrderBy
                : usedOrders;
        }
    }
}
