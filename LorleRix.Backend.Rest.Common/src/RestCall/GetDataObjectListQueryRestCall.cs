/*
 * Builds a POST to the query endpoint whose JSON body is {"query": "<statement>"}, with the
 * statement assembled from the object type, fields, search term, filter, team filter, ordering and
 * an optional link source. On the first build, the query modifier service may rewrite Query and
 * Fields, and later builds reuse that result. With a link source and NeedsLinkAttributes, the
 * statement starts from the source table and joins the target through LINK_JOIN, filtering on the
 * source Gguid. Without NeedsLinkAttributes, it selects the target type and uses IsLinkedToWhere.
 * When source and target types are equal, the source table gets an alias so the two do not clash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Attributes;
using VelreRa.Extensions;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Common.Util;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [HttpMethodPost("PostBody")]
    [HttpHeader("Content-Type", "application/json")]
    [RestPath("query")]
    public class GetDataObjectListQueryRestCall : GetDataObjectListRestCallBase
    {
        /// <summary>
        /// Appended to the source type name to form the alias used when source and target are the
        /// same type.
        /// </summary>
        private const string LinkSourceObjectTypeNamePostfix = "_SOURCEALIASPOSTFIX";

        /// <summary>
        /// Named in HttpMethodPost as the body source; each read builds the whole statement again.
        /// </summary>
        private JObject PostBody
        {
            get { return CreateQueryObject(); }
        }

        public string SearchTerm { get; set; }

        public GUID LinkSourceDataObjectGuid { get; set; }

        public ObjectTypeName LinkSourceObjectTypeName { get; set; }

        public IReadOnlyCollection<LinkQueryDescription> LinkQueryDescriptions { get; set; }

        public bool NeedsLinkAttributes { get; set; }

        /// <summary>
        /// A real link filter needs both a source Guid and a source type; NeedsLinkJoin below needs
        /// only the type.
        /// </summary>
        private bool HasLinkSource
        {
            get { return LinkSourceDataObjectGuid != null && HasLinkSourceType(); }
        }

        private bool NeedsLinkJoin
        {
            get { return HasLinkSourceType() && NeedsLinkAttributes; }
        }

        /// <summary>
        /// Compared as UpperCaseString, so "address" and "ADDRESS" count as the same type and the
        /// alias is used.
        /// </summary>
        private bool NeedsSourceObjectTypeNamePostFix
        {
            get { return NeedsLinkJoin && (UpperCaseString)ObjectTypeName == (UpperCaseString)LinkSourceObjectTypeName; }
        }

        private bool HasLinkSourceType()
        {
            return !string.IsNullOrWhiteSpace(LinkSourceObjectTypeName);
        }

        private readonly IFilterStringBuilder _filterStringBuilder;
        private readonly IQueryModifierService _queryModifierService;

        private readonly bool _supportsLinkQueriesWithRoles;

        /// <summary>
        /// Guards the one-time call to the query modifier service, so reading PostBody again does
        /// not pass the already processed Query and Fields through it a second time.
        /// </summary>
        private bool _queryModified;

        public GetDataObjectListQueryRestCall(ITeamFilterStringBuilder teamFilterStringBuilder, IFilterStringBuilder filterStringBuilder,
            IQueryModifierService queryModifierService, bool supportsLinkQueriesWithRoles)
            : base(teamFilterStringBuilder)
        {
            _filterStringBuilder = filterStringBuilder;
            _queryModifierService = queryModifierService;
            _supportsLinkQueriesWithRoles = supportsLinkQueriesWithRoles;
        }

        internal JObject CreateQueryObject()
        {
            var postBody = new JObject();
            postBody.Add("query", CreateSqlQuery());
            return postBody;
        }

        private JToken CreateSqlQuery()
        {
            if (!_queryModified)
            {
                // Fields is copied into a list, which the service gets together with the Query;
                // the list is then written back, so the service's changes to the fields take
                // effect.
                var fields = Fields?.ToList() ?? new List<string>();
                Query = _queryModifierService.Process(Query, fields, ObjectTypeName);
                Fields = fields;
                _queryModified = true;
            }

            var tableName = GenerateTableName();
            var linkJoinString = GenerateLinkJoinString();
            var whereString = GenerateWhereString();
            var fieldsString = CreateFieldsString();
            var teamFilter = CreateTeamFilter();
            var orderByString = CreateOrderByString();

            // Empty parts leave extra spaces, e.g. "SELECT DISTINCT *,'ADDRESS' AS
            // OBJECT_TYPE_FOR_CUSTOM_QUERY FROM ADDRESS    " when no join, where, team filter or
            // order is set.
            return $"SELECT DISTINCT {fieldsString} FROM {tableName} {linkJoinString} {whereString} {teamFilter} {orderByString}";
        }

        private string CreateOrderByString()
        {
            if (Query?.OrderBy == null || !Query.OrderBy.Any())
            {
                return string.Empty;
            }

            // Each ordering becomes "field direction", and the orderings are comma-joined in the
            // order Query.OrderBy yields them.
            var allOrderings = string.Join(",", Query.OrderBy.Select(CreateOrderingString));

            return $"ORDER BY {allOrderings}";
        }

        private string CreateOrderingString(IQueryOrdering ordering)
        {
            var fieldName = ordering.Field.AddressableFieldName(LinkSourceObjectTypeName, ObjectTypeName);

            // With a link source type set, a bare field is qualified with the target type so it is
            // not ambiguous in a joined query. Example: NAME on ADDRESS becomes ADDRESS.NAME,
            // while PROJECT.NAME is kept as it is.
            if (!string.IsNullOrEmpty(LinkSourceObjectTypeName) && !((UpperCaseString)fieldName).Contains("."))
            {
                fieldName = string.Format("{0}.{1}", ObjectTypeName, fieldName);
            }

            var directionString = ordering.Direction.ToStringValue();

            return $"{fieldName} {directionString}";
        }

        /// <summary>
        /// Without a join, the table is the target type. With a join, it is the source type, given
        /// an alias only when source and target types are equal, e.g. "ADDRESS AS
        /// ADDRESS_SOURCEALIASPOSTFIX".
        /// </summary>
        private string GenerateTableName()
        {
            if (!NeedsLinkJoin)
            {
                return ObjectTypeName;
            }
            return NeedsSourceObjectTypeNamePostFix
                ? $"{LinkSourceObjectTypeName} AS {GetSourceTableName()}"
                : LinkSourceObjectTypeName;
        }

        private string GenerateLinkJoinString()
        {
            if (!NeedsLinkJoin)
            {
                return string.Empty;
            }

            // The join reads from source to target, so the source role goes on the left and the
            // target role on the right.
            var linkConstraint = CreateLinkConstraints(LinkQueryDescriptions, LinkConstraintTargetRoleOrdering.TargetOnRight);

            // Example: attribute Owner with no roles gives "LINK_JOIN(linkAttribute='Owner')
            // ADDRESS"; with no descriptions it gives "LINK_JOIN() ADDRESS".
            return $"LINK_JOIN({linkConstraint}) {ObjectTypeName}";
        }

        private string CreateLinkConstraints(IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, LinkConstraintTargetRoleOrdering targetRoleOrdering)
        {
            if (linkQueryDescriptions == null || !linkQueryDescriptions.Any())
            {
                return string.Empty;
            }

            var constraints = LinkQueryDescriptions.SelectMany(linkQueryDescription => CreateLinkConstraint(linkQueryDescription, targetRoleOrdering));
            return string.Join(";", constraints);
        }

        private IEnumerable<string> CreateLinkConstraint(LinkQueryDescription linkQueryDescription, LinkConstraintTargetRoleOrdering targetRoleOrdering)
        {
            // A description without an attribute adds no constraint at all; roles are considered
            // only after an attribute is set.
            if (!string.IsNullOrEmpty(linkQueryDescription.Attribute))
            {
                // Single quotes are doubled so that a value such as O'Neil stays inside the quoted
                // literal.
                yield return "linkAttribute='" + linkQueryDescription.Attribute.Replace("'", "''") + "'";

                // Roles need the server flag and both roles; if either role is empty, only the
                // attribute constraint is sent.
                if (_supportsLinkQueriesWithRoles
                    && !string.IsNullOrEmpty(linkQueryDescription.SourceRole)
                    && !string.IsNullOrEmpty(linkQueryDescription.TargetRole))
                {
                    switch (targetRoleOrdering)
                    {
                        case LinkConstraintTargetRoleOrdering.TargetOnLeft:
                            yield return "leftRole='" + linkQueryDescription.TargetRole.Replace("'", "''") + "'";
                            yield return "rightRole='" + linkQueryDescription.SourceRole.Replace("'", "''") + "'";
                            break;
                        case LinkConstraintTargetRoleOrdering.TargetOnRight:
                            yield return "leftRole='" + linkQueryDescription.SourceRole.Replace("'", "''") + "'";
                            yield return "rightRole='" + linkQueryDescription.TargetRole.Replace("'", "''") + "'";
                            break;
                    }
                }
            }
        }

        private string GenerateWhereString()
        {
            // Null or blank parts are dropped and each remaining part is put in parentheses before
            // being joined with AND. Example: a search and a filter with no link give "WHERE
            // (search) AND (filter)". With nothing left, the result is empty and no WHERE is
            // written.
            var whereClauses = new List<string>
            {
                CreateSearchString(),
                CreateLinkWhereString(),
                CreateFilterString()
            }
            .Where(whereClause => !string.IsNullOrWhiteSpace(whereClause))
            .Select(whereClause => "(" + whereClause + ")").ToList();

            return !whereClauses.Any() ? string.Empty : "WHERE " + string.Join(" AND ", whereClauses);
        }

        private string CreateFilterString()
        {
            // The filter builder gets the source table name, aliased when needed, and the target
            // type, so filter fields can point at either side of a join.
            return Query != null ? _filterStringBuilder.Build(Query.Filter, GetSourceTableName(), ObjectTypeName) : string.Empty;
        }

        private string CreateLinkWhereString()
        {
            if (!HasLinkSource)
            {
                return null;
            }

            // In join mode the source table is already in FROM, so a Gguid match is enough;
            // otherwise the link is expressed with IsLinkedToWhere on the target type.
            return NeedsLinkAttributes ? CreateLinkJoinWhereClause() : CreateIsLinkedToWhereClause();
        }

        private string CreateLinkJoinWhereClause()
        {
            // AsHexadecimal is written without quotes, e.g. "(PROJECT.GGUID=<hex>)".
            return "(" + GetSourceTableName() + ".GGUID=" + LinkSourceDataObjectGuid.AsHexadecimal + ")";
        }

        private string CreateIsLinkedToWhereClause()
        {
            // Here the target type is the one being selected, so its role goes on the left and the
            // source role on the right.
            var constraints = CreateLinkConstraints(LinkQueryDescriptions, LinkConstraintTargetRoleOrdering.TargetOnLeft);
            if (!string.IsNullOrEmpty(constraints))
            {
                // The ";" is added only when there are constraints, so the clause ends right after
                // the Gguid when none exist.
                constraints = ";" + constraints;
            }
            // Example: target ADDRESS, source PROJECT and attribute Owner give
            // "ADDRESS.IsLinkedToWhere(PROJECT:WHERE PROJECT.GGUID=<hex>;linkAttribute='Owner')".
            return string.Format("{0}.IsLinkedToWhere({1}:WHERE {2}.GGUID={3}{4})", ObjectTypeName, LinkSourceObjectTypeName,
                LinkSourceObjectTypeName, LinkSourceDataObjectGuid.AsHexadecimal, constraints);
        }

        private string CreateSearchString()
        {
            if (string.IsNullOrWhiteSpace(SearchTerm))
            {
                return null;
            }

            // Quotes are doubled and "*" is turned into "%", so the input "O'Br*" becomes
            // 'O''Br%'.
            var escapedTerm = SearchTerm.Replace("'", "''").Replace("*", "%");

            return $"{ObjectTypeName}.matchesRelevantField('{escapedTerm}')";
        }

        private string CreateTeamFilter()
        {
            if (string.IsNullOrEmpty(TeamFilterString))
            {
                return "";
            }

            // A team filter that names its own object type overrides the queried type; a blank
            // name falls back to ObjectTypeName.
            var filterObjectTypeName = !string.IsNullOrWhiteSpace(TeamFilter?.ObjectTypeName)
                ? TeamFilter.ObjectTypeName
                : ObjectTypeName;

            return $"TeamFilter({filterObjectTypeName};{TeamFilterString})";
        }

        private string CreateFieldsString()
        {
            string fieldsString = "*";

            // In link mode, columns are qualified with the target type because the source table is
            // also in FROM. Without fields this gives "ADDRESS.*".
            if (NeedsLinkAttributes)
            {
                fieldsString = $"{ObjectTypeName}.{fieldsString}";
                if (Fields != null && Fields.Any())
                {
                    fieldsString = string.Join(",", Fields.Select(PrefixForLinkField));
                }
            }
            else if (Fields != null && Fields.Any())
            {
                fieldsString = FieldsString;
            }

            // A constant column carrying the target type name is always added, e.g. ",'ADDRESS' AS
            // OBJECT_TYPE_FOR_CUSTOM_QUERY".
            return fieldsString + $",'{ObjectTypeName}' AS OBJECT_TYPE_FOR_CUSTOM_QUERY";
        }

        /// <summary>
        /// Returns the aliased name only when the source and target types match in join mode;
        /// otherwise it returns the plain source type, which is null or empty when there is no link
        /// source.
        /// </summary>
        private string GetSourceTableName()
        {
            return NeedsSourceObjectTypeNamePostFix ? LinkSourceObjectTypeName + LinkSourceObjectTypeNamePostfix : LinkSourceObjectTypeName;
        }

        /// <summary>
        /// "*" is left bare, GGUID is given the alias RecordGGUIDForQuery, and other fields are
        /// prefixed, e.g. NAME becomes ADDRESS.NAME.
        /// </summary>
        private string PrefixForLinkField(string field)
        {
            switch (field)
            {
                case "*":
                    return field;
                case "GGUID":
                    return $"{ObjectTypeName}.{field} AS RecordGGUIDForQuery";
                default:
                    return $"{ObjectTypeName}.{field}";
            }
        }

        /// <summary>
        /// Tells the constraint builder which side of the link the target's role is written on:
        /// left for IsLinkedToWhere, right for LINK_JOIN.
        /// </summary>
        private enum LinkConstraintTargetRoleOrdering
        {
            TargetOnLeft,
            TargetOnRight
        }
    }
}
