/*
 * Builds a POST request whose JSON body carries a generated SQL select over one object type, which
 * can optionally start from a linked source object. Reading PostBody calls CreateQueryObject,
 * which puts the SQL from CreateSqlQuery under the "query" key. CreateSqlQuery configures a
 * builder from the injected factory on first use and caches it. After that first read, changes to
 * the settable properties no longer alter the configuration, although Build still runs on every
 * read.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.Backend.Services.Querying.Columns;
using LorleRix.Backend.Services.Querying.SqlBuilder;
using LorleRix.Backend.Services.Querying.SqlBuilder.Select;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Tagging;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("query")]
    [HttpMethodPost("PostBody")]
    [HttpHeader("Content-Type", "application/json")]
    [QueryParameter("entries-per-page", "{EntriesPerPage}")]
    [QueryParameter("page", "{Page}")]
    [QueryParameter("include-private-foreignrecords", "{IncludePrivateForeignRecords}")]
    public class GetDataObjectListQueryRestCall : XrmRestCall<DataObjectList>
    {
        private readonly ISqlQueryBuilderFactory _sqlQueryBuilderFactory;
        /// <summary>
        /// Created lazily by CreateSqlQuery and reused afterwards; it stays null until the body is
        /// first built.
        /// </summary>
        private ISqlSelectQueryBuilder _queryBuilder;

        public GetDataObjectListQueryRestCall(ISqlQueryBuilderFactory sqlQueryBuilderFactory,
            ObjectTypeName objectTypeName, string searchTerm, IReadOnlyCollection<SmartTag> smartTags,
            Query query, IReadOnlyCollection<FieldName> fields, int page, int entriesPerPage)
        {
            _sqlQueryBuilderFactory = sqlQueryBuilderFactory;
            ObjectTypeName = objectTypeName;
            SearchTerm = searchTerm;
            SmartTags = smartTags;
            Query = query;
            Fields = fields;
            Page = page;
            EntriesPerPage = entriesPerPage;
        }

        public ObjectTypeName ObjectTypeName { get; }
        public IReadOnlyCollection<FieldName> Fields { get; }
        public string SearchTerm { get; }
        public IReadOnlyCollection<SmartTag> SmartTags { get; }
        public Query Query { get; }
        public int Page { get; }
        public int EntriesPerPage { get; }

        /// <summary>
        /// Setting LinkSourceObjectTypeName switches to a linked select starting from this source
        /// object; the source guid and link descriptions are only used in that case.
        /// </summary>
        public GUID LinkSourceDataObjectGuid { get; set; }
        public ObjectTypeName LinkSourceObjectTypeName { get; set; }
        public IReadOnlyCollection<LinkQueryDescription> LinkQueryDescriptions { get; set; }

        public bool NeedsLinkAttributes { get; set; }
        public bool ExcludePrivateForeignRecords { get; set; }
        public bool IncludeUncommittedRecords { get; set; }

        /// <summary>
        /// Sends "false" only when exclusion is requested; otherwise the value is an empty string.
        /// </summary>
        public string IncludePrivateForeignRecords => ExcludePrivateForeignRecords ? "false" : string.Empty;

        private JObject PostBody => CreateQueryObject();

        internal JObject CreateQueryObject()
        {
            return new JObject()
            {
                { "query", CreateSqlQuery() }
            };
        }

        private string CreateSqlQuery()
        {
            if (_queryBuilder == null)
            {
                // Link fields are needed when any requested field is a source field; a null field
                // list counts as having none.
                bool toIncludeLinkFields = (Fields?.Any(fieldName => fieldName.IsSourceField()) ?? false);

                // Either NeedsLinkAttributes or a source field in Fields is enough to make link
                // fields always included.
                var linkFieldInclusion = NeedsLinkAttributes || toIncludeLinkFields ? SqlQueryLinkFieldInclusion.AlwaysInclude : SqlQueryLinkFieldInclusion.NeverInclude;

                _queryBuilder = LinkSourceObjectTypeName != null
                    ? _sqlQueryBuilderFactory.CreateLinkedSelect(LinkSourceObjectTypeName,
                        LinkSourceDataObjectGuid, ObjectTypeName, LinkQueryDescriptions, linkFieldInclusion)
                    : _sqlQueryBuilderFactory.CreateSelect(ObjectTypeName);

                // A null or empty field list selects every column with "*".
                if (Fields == null || !Fields.Any())
                {
                    _queryBuilder.SelectField("*");
                }
                else
                {
                    foreach (FieldName fieldname in Fields)
                    {
                        _queryBuilder.SelectField(fieldname);
                    }
                }

                // Adds a constant column holding the object type name, then applies the search
                // term, the smart tags, and the filter, team filter and ordering of Query, each
                // passed as null when Query is null.
                _queryBuilder.WithDistinct(true).Select(QueryColumn.Constant(ObjectTypeName, "OBJECT_TYPE_FOR_CUSTOM_QUERY"))
                    .WithSearchTerm(SearchTerm).WithSmartTags(SmartTags).WithFilter(Query?.Filter)
                    .WithTeamFilter(Query?.TeamFilter).WithOrdering(Query?.OrderBy);

                // When source fields are selected, rows are also tagged with the source object
                // type in a second constant column.
                if (toIncludeLinkFields)
                {
                    _queryBuilder.Select(QueryColumn.Constant(LinkSourceObjectTypeName,
                        "SOURCE_OBJECT_TYPE_FOR_CUSTOM_QUERY"));
                }

                if (IncludeUncommittedRecords)
                {
                    _queryBuilder.WithUncommittedRecords();
                }
            }

            return _queryBuilder.Build().Sql;
        }
    }
}
