/*
 * Builds a SELECT that reaches a target object type through links from a source type, with a FROM
 * clause of the form "<source table> LINK_JOIN(<constraints>) <target table>". When source and
 * target are the same type, the source table gets an alias, and the WHERE parts and filters refer
 * to that alias so the two sides stay apart. The WHERE parts can restrict to one source record,
 * add smart tags or search, and apply the query filter. With suppressLinkFields set, the backend's
 * no-link-fields hint and LINK_JOIN parameter are added, and GGUID is no longer renamed.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using LorleRix.Backend.Services.Querying.Columns;
using LorleRix.Backend.Services.Querying.Modifiers;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Services.Querying.SqlBuilder.Select
{
    public class SqlSelectLinkJoinQueryBuilder : SqlSelectLinkedQueryBuilderBase
    {
        /// <summary>
        /// Appended to the source type name to alias the source table in a self join, e.g. type X
        /// becomes "X_SOURCEALIASPOSTFIX".
        /// </summary>
        private const string SOURCE_TABLE_ALIAS_SUFFIX = "_SOURCEALIASPOSTFIX";
        /// <summary>
        /// When true, adds the backend's no-link-fields hint and LINK_JOIN parameter, each only if
        /// the backend supplies a non-empty value, and leaves an unaliased GGUID column unrenamed.
        /// </summary>
        private readonly bool _suppressLinkFields;

        /// <summary>
        /// Detects the self-join case; GetSourceTableName and BuildFromSql both test it, so the
        /// declared alias and its later uses match.
        /// </summary>
        private bool SameSourceAndTargetType { get { return (ObjectTypeName == SourceObjectTypeName); } }

        /// <summary>
        /// Turns on linkDirection constraints in the base class, which still emits them only for
        /// same-type links.
        /// </summary>
        protected override bool SupportsDirectionQuery { get { return true; } }

        internal SqlSelectLinkJoinQueryBuilder(Server.Feature.IServerFeatureSet serverFeatureSet,
            IBackendQueryHandler backendQueryHandler, ITeamFilterSerializer teamFilterSerializer,
            IQueryFilterSerializer queryFilterSerializer, IQueryModifierService queryModifierService,
            ISmartTagFilterSerializer smartTagFilterSerializer, ObjectTypeName sourceObjectTypeName,
            GUID sourceGuid, ObjectTypeName targetObjectTypeName,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, bool suppressLinkFields)
            : base(serverFeatureSet, backendQueryHandler, teamFilterSerializer, queryFilterSerializer,
                queryModifierService, smartTagFilterSerializer, sourceObjectTypeName, sourceGuid, targetObjectTypeName,
                linkQueryDescriptions)
        {
            _suppressLinkFields = suppressLinkFields;
        }

        protected override IEnumerable<string> CollectHints()
        {
            IEnumerable<string> hints = base.CollectHints();
            // Both conditions must hold; otherwise the base hints pass through unchanged.
            if (_suppressLinkFields && !string.IsNullOrEmpty(BackendQueryHandler.NoLinkFieldsHint))
            {
                return hints.Append(BackendQueryHandler.NoLinkFieldsHint);
            }

            return hints;
        }

        protected override string GetSourceTableName()
        {
            // Different types need no alias, so the plain type name addresses the source table.
            if (!SameSourceAndTargetType)
            {
                return SourceObjectTypeName.ToString();
            }

            // Same alias that BuildFromSql declares with "AS", so WHERE parts, filters and field
            // addressing hit the source side rather than the target.
            return $"{SourceObjectTypeName}{SOURCE_TABLE_ALIAS_SUFFIX}";
        }

        public override ISqlSelectQueryBuilder Select(IQueryColumn queryColumn)
        {
            var queryFieldColumn = queryColumn as IQueryFieldColumn;
            // Only unaliased field columns are rewritten; aliased or non-field columns go straight
            // to the base.
            if ((queryFieldColumn != null) && (queryFieldColumn.Alias == null))
            {
                // GGUID is exposed as "RecordGGUIDForQuery" unless link fields are suppressed, in
                // which case it continues to the source-type check below.
                if ((queryFieldColumn.FieldName == FieldNames.Gguid) && !_suppressLinkFields)
                {
                    return base.Select(QueryColumn.Field(FieldNames.Gguid, "RecordGGUIDForQuery"));
                }

                ObjectTypeName fieldNameObjectType;
                FieldName fieldNameWithoutObjectType;
                queryFieldColumn.FieldName.ExtractObjectTypeNameAndFieldName(out fieldNameObjectType,
                    out fieldNameWithoutObjectType);
                // Source-prefixed fields keep their full name but are aliased as the source type
                // name plus the bare field name.
                if (fieldNameObjectType.IsSourceType())
                {
                    return
                        base.Select(
                            QueryColumn.Field(queryFieldColumn.FieldName,
                                $"{ObjectTypeName.SourceTypeName}.{fieldNameWithoutObjectType}"));
                }
            }

            return base.Select(queryColumn);
        }

        protected override string BuildFromSql()
        {
            var tableNameSql = CreateTableNameString(SourceObjectTypeName);
            if (SameSourceAndTargetType)
            {
                // Self join: declares the source alias, e.g. type X yields "... AS
                // X_SOURCEALIASPOSTFIX".
                tableNameSql = (tableNameSql + " AS " + GetSourceTableName());
            }

            // Source sits left and target right of LINK_JOIN, so leftRole takes the source role
            // and rightRole the target role.
            string linkConstraintsSqlPart = CreateLinkConstraints(LinkConstraintTargetRoleOrdering.TargetOnRight);

            string targetTableNameSql = CreateTableNameString(ObjectTypeName);

            // E.g. "<source> LINK_JOIN(linkAttribute='A') <target>"; with no link descriptions the
            // parentheses stay empty.
            string sql = tableNameSql + " LINK_JOIN(" +
                         linkConstraintsSqlPart
                         + ") " +
                         targetTableNameSql;
            return sql;
        }

        protected override string CreateLinkConstraints(LinkConstraintTargetRoleOrdering targetRoleOrdering)
        {
            string sql = base.CreateLinkConstraints(targetRoleOrdering);

            // Appended as one more ";"-separated constraint after those from the base.
            if (_suppressLinkFields && !string.IsNullOrEmpty(BackendQueryHandler.NoLinkFieldsLinkJoinParameter))
            {
                sql += ";" + BackendQueryHandler.NoLinkFieldsLinkJoinParameter;
            }

            return sql;
        }

        protected override IEnumerable<string> CollectWhereSqlParts()
        {
            // Pins the query to one source record by its GGUID in hexadecimal, against the source
            // table or its alias.
            if (SourceGuid != null)
            {
                yield return GetSourceTableName() + ".GGUID=" + SourceGuid.AsHexadecimal;
            }

            // With smart tags available, the smart tag filter replaces the search SQL and is
            // emitted only if SmartTags is set; otherwise the search part is always yielded.
            if (ServerFeatureSet.SmartTags.IsAvailable)
            {
                if (SmartTags != null)
                {
                    yield return SerializeSmartTags(SmartTags);
                }
            }
            else
            {
                yield return BuildWhereSearchSql();
            }

            // Filter is serialized relative to the source table name through the base
            // SerializeFilter.
            if (Query != null && Query.Filter != null)
            {
                yield return SerializeFilter(Query.Filter);
            }
        }
    }
}
