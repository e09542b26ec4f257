/*
 * Turns JSON query definitions into domain query objects: filter trees, orderings and team
 * filters. LoadFilter dispatches on the "type" property and recurses through AND/OR nodes,
 * comparison definitions and open SQL expression trees. Comparison values go through operator and
 * value-type lookups, and literal or computed values may become relative date filters with an
 * offset. The session is read only for the current user's display name. Unknown or malformed input
 * is mostly logged as a warning and yields null, or an unknown node for SQL trees, rather than an
 * exception.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using VelreRa.Logging;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Query.OpenSqlFilter;

namespace DorvaLin.Core.DSL.Model.Definition
{
    /// <summary>
    /// Holds no state besides the session and logger, so one instance can load any number of
    /// definitions for that session.
    /// </summary>
    internal class QueryLoader : IQueryLoader
    {
        /// <summary>
        /// Shared by all instances; every rejected or unrecognised JSON fragment is reported here
        /// before null is returned.
        /// </summary>
        private static readonly ILogger Logger = LogManager.Get<QueryLoader>();
        /// <summary>
        /// Supplies the owner's display name for $CURRENT_USER$ literals and CurrentUser SQL nodes.
        /// </summary>
        private readonly ISession _session;

        public QueryLoader(ISession session)
        {
            _session = session;
        }

        public IQueryFilter LoadFilter(JObject jsonFilter)
        {
            // A null object or a missing "type" both yield null here, which lets LoadLogicFilter
            // pass absent "left" or "right" children without checking them.
            var filterType = jsonFilter?.Value<string>("type");
            if (filterType == null) { return null; }

            if (filterType.Equals("FIELD_COMPARISON"))
            {
                return LoadFieldComparisonFilter(jsonFilter);
            }
            // Both logic types share one loader, which reads "type" again to pick Or or And.
            if (filterType.Equals("AND") || filterType.Equals("OR"))
            {
                return LoadLogicFilter(jsonFilter);
            }
            if (filterType.Equals("SQL_FILTER_EXPRESSION"))
            {
                return LoadSqlFilter(jsonFilter);
            }

            // Unrecognised types are not an error: the caller gets null, the same as for an absent
            // filter.
            Logger.Warn("Unknown filter type: " + filterType);
            return null;
        }

        private LogicFilter LoadLogicFilter(JObject jsonFilter)
        {
            var logicType = LoadLogicFilterType(jsonFilter.Value<string>("type"));
            // Each side is loaded recursively, so nested AND/OR trees of any depth are built
            // bottom-up; a side that fails to load is passed on as null.
            return new LogicFilter(logicType, LoadFilter(jsonFilter.Value<JObject>("left")), LoadFilter(jsonFilter.Value<JObject>("right")));
        }

        private LogicFilterType LoadLogicFilterType(string value)
        {
            // Only the exact string "OR" gives Or; any other value falls back to And.
            return value.Equals("OR") ? LogicFilterType.Or : LogicFilterType.And;
        }

        private IQueryFilter LoadFieldComparisonFilter(JObject jsonFilter)
        {
            var opString = jsonFilter.Value<string>("operator");
            var comparisonOperator = ComparisonFilterOperatorFromString(opString);
            // An unknown operator has already been logged by the lookup, so the filter is dropped
            // without reading the field or value.
            if (comparisonOperator == null) return null;

            var fieldName = jsonFilter.Value<string>("field");
            var valueType = jsonFilter.Value<string>("value_type");

            try
            {
                // If building the filter throws InvalidFilterException, the whole comparison is
                // logged with its JSON and null is returned.
                return CreateComparisonFilter(jsonFilter, valueType, fieldName, comparisonOperator.Value);
            }
            catch (InvalidFilterException)
            {
                Logger.Warn($"Invalid filter comparison definition: {jsonFilter}");
                return null;
            }
        }

        private IQueryFilter CreateComparisonFilter(JObject jsonFilter, string valueTypeString, string fieldName, ComparisonOperator comparisonOperator)
        {
            // Null checks need no operand, so these three operators return before "value_type" is
            // looked at, even if it is missing or unknown.
            if (comparisonOperator == ComparisonOperator.IsNull || comparisonOperator == ComparisonOperator.IsNullOrEmpty || comparisonOperator == ComparisonOperator.NotNull)
            {
                return new NullComparisonFilter(fieldName, comparisonOperator);
            }

            switch (valueTypeString)
            {
                case "STRING":
                    // String values arrive with doubled single quotes, which are collapsed before
                    // the filter is built.
                    return new StringComparisonFilter(fieldName, comparisonOperator, UnescapeSqlString(jsonFilter.Value<string>("value")));
                case "BOOLEAN":
                    return new BooleanComparisonFilter(fieldName, comparisonOperator, jsonFilter.Value<bool>("value"));
                case "LONG":
                    return new LongComparisonFilter(fieldName, comparisonOperator, jsonFilter.Value<long>("value"));
                case "COMPUTATION":
                    // Here "value" is a nested object, not a scalar: a left literal, an operator
                    // and a right offset.
                    return CreateComputedFilter(fieldName, comparisonOperator, jsonFilter.Value<JObject>("value"));
                case "LITERAL":
                    return CreateLiteralFilter(fieldName, comparisonOperator, jsonFilter.Value<string>("value"));
                case "DECIMAL":
                    return new DecimalComparisonFilter(fieldName, comparisonOperator, jsonFilter.Value<decimal>("value"));
                case "FIELD":
                    // The value names a second field, so the comparison is field against field,
                    // not field against a constant.
                    return new FieldComparisonFilter(fieldName, comparisonOperator, jsonFilter.Value<string>("value"));
                default:
                    Logger.Warn("Unknown comparison filter value type: " + valueTypeString);
                    return null;
            }
        }

        /// <summary>
        /// Collapses each doubled quote pair, e.g. "O''Brien" becomes "O'Brien"; null and empty
        /// strings come back unchanged.
        /// </summary>
        private string UnescapeSqlString(string sqlString)
        {
            if (!string.IsNullOrEmpty(sqlString)) {
                return sqlString.Replace("''", "'");
            }
            return sqlString;
        }

        /// <summary>
        /// Maps the JSON operator names to the enum; the nullable return lets callers tell an
        /// unknown name (null) from a real operator.
        /// </summary>
        private ComparisonOperator? ComparisonFilterOperatorFromString(string operatorString)
        {
            switch (operatorString)
            {
                case "EQUAL":
                    return ComparisonOperator.Equal;
                case "NOT_EQUAL":
                    return ComparisonOperator.NotEqual;
                case "LESS_THAN":
                    return ComparisonOperator.LessThan;
                case "LESS_THAN_OR_EQUAL":
                    return ComparisonOperator.LessThanOrEqual;
                case "GREATER_THAN":
                    return ComparisonOperator.GreaterThan;
                case "GREATER_THAN_OR_EQUAL":
                    return ComparisonOperator.GreaterThanOrEqual;
                case "IS_NULL":
                    return ComparisonOperator.IsNull;
                case "IS_NULL_OR_EMPTY":
                    return ComparisonOperator.IsNullOrEmpty;
                // there's an apparent inconsistency in is_not_null vs not_null with different definitions
                case "NOT_NULL":
                case "IS_NOT_NULL":
                    return ComparisonOperator.NotNull;
                case "LIKE":
                    return ComparisonOperator.Like;
                case "NOT_LIKE":
                    return ComparisonOperator.NotLike;
                case "NOT_LIKE_OR_NULL":
                    return ComparisonOperator.NotLikeOrNull;
                default:
                    Logger.Warn("Unknown comparison filter operator: " + operatorString);
                    return null;
            }
        }

        /// <summary>
        /// Builds a date filter relative to a literal day, for example left TODAY, operator PLUS,
        /// right LONG "2" gives a Today filter with offset 2.
        /// </summary>
        private IQueryFilter CreateComputedFilter(string fieldName, ComparisonOperator comparisonOperator, JObject valueObject)
        {
            var baseFilter = CreateBaseFilterForComputedFilter(fieldName, comparisonOperator, valueObject);
            if (baseFilter == null)
            {
                return null;
            }

            // Only date literals can carry an offset; a literal that resolves to a GUID or
            // user-name filter falls through to null.
            if (baseFilter is DateTimeLiteralComparisonFilter dtBaseFilter)
            {
                return CreateComputedDateTimeLiteralComparisonFilter(dtBaseFilter, valueObject);
            }

            return null;
        }

        /// <summary>
        /// The left operand must be a LITERAL; it is resolved through the same literal rules as a
        /// plain LITERAL value, so TODAY, YESTERDAY or TOMORROW give date filters.
        /// </summary>
        private IQueryFilter CreateBaseFilterForComputedFilter(string fieldName, ComparisonOperator comparisonOperator, JObject valueObject)
        {
            var leftOperand = valueObject.Value<JObject>("left");
            if (leftOperand == null) { return null; }

            var opValue = leftOperand.Value<string>("value");
            var opType = leftOperand.Value<string>("value_type");
            if (opType != null && opType.Equals("LITERAL"))
            {
                return CreateLiteralFilter(fieldName, comparisonOperator, opValue);
            }
            Logger.Warn("Unknown computation filter left operand type: " + opType);
            return null;
        }

        private IQueryFilter CreateComputedDateTimeLiteralComparisonFilter(DateTimeLiteralComparisonFilter baseFilter, JObject valueObject)
        {
            if (TryGetDateTimeFilterComputationOffset(valueObject, out var offset))
            {
                // Field, operator and day are copied from the base filter so only the offset is
                // added.
                return new DateTimeLiteralComparisonFilter(baseFilter.FieldName, baseFilter.Operator, baseFilter.Value, offset);
            }
            Logger.Warn("Unknown computation filter right operand.");
            return null;
        }

        private bool TryGetDateTimeFilterComputationOffset(JObject valueObject, out long offset)
        {
            // Starts at zero so the out value is defined on every return path.
            offset = 0;

            var operatorValue = valueObject.Value<string>("operator");
            var rightOperand = valueObject.Value<JObject>("right");
            // A missing right operand is the one case that returns false, which makes the caller
            // log and return null.
            if (rightOperand == null) { return false; }

            var offsetString = rightOperand.Value<string>("value");
            var offsetType = rightOperand.Value<string>("value_type");

            if (offsetType != "LONG" || !long.TryParse(offsetString, out var offsetValue))
            {
                Logger.Warn($"Unknown date time computation offset: {offsetString} ({offsetType})");
                return true;
            }

            // The sign comes from the operator: MINUS with "3" gives -3, PLUS with "3" gives 3.
            switch (operatorValue)
            {
                case "MINUS":
                    offset = 0 - (1 * offsetValue);
                    return true;
                case "PLUS":
                    offset = offsetValue;
                    return true;
                default:
                    Logger.Warn("Unknown computation operator: " + operatorValue);
                    return true;
            }
        }

        /// <summary>
        /// Checks the special values in a fixed order and returns on the first match; only "NULL"
        /// is compared ignoring case, the other keywords must match exactly.
        /// </summary>
        private IQueryFilter CreateLiteralFilter(string fieldName, ComparisonOperator comparisonOperator, string filterValueString)
        {
            if ("TODAY".Equals(filterValueString))
            {
                return new DateTimeLiteralComparisonFilter(fieldName, comparisonOperator, DateTimeLiteral.Today);
            }
            if ("YESTERDAY".Equals(filterValueString))
            {
                return new DateTimeLiteralComparisonFilter(fieldName, comparisonOperator, DateTimeLiteral.Yesterday);
            }
            if ("TOMORROW".Equals(filterValueString))
            {
                return new DateTimeLiteralComparisonFilter(fieldName, comparisonOperator, DateTimeLiteral.Tomorrow);
            }
            if ("$CURRENT_USER$".Equals(filterValueString))
            {
                // The display name is read now, at load time, so the filter keeps the user of this
                // session.
                return new StringComparisonFilter(fieldName, comparisonOperator, _session.Owner.DisplayName);
            }
            if ("$%CURRENT_USER%$".Equals(filterValueString))
            {
                // Wraps the name in percent signs, e.g. a name "Kim" becomes "%Kim%", for use with
                // LIKE-style operators.
                return new StringComparisonFilter(fieldName, comparisonOperator, $"%{_session.Owner.DisplayName}%");
            }
            if ("NULL".Equals(filterValueString, System.StringComparison.OrdinalIgnoreCase))
            {
                // Equal becomes IsNull; every other operator, NOT_EQUAL or LESS_THAN alike,
                // becomes NotNull.
                var nullOperator = comparisonOperator == ComparisonOperator.Equal ? ComparisonOperator.IsNull : ComparisonOperator.NotNull;
                return new NullComparisonFilter(fieldName, nullOperator);
            }
            // Tried last, so a keyword such as TODAY is never treated as a GUID candidate.
            if (GUID.IsValid(filterValueString))
            {
                return new GuidComparisonFilter(fieldName, comparisonOperator, new GUID(filterValueString));
            }

            Logger.Warn("Unknown literal filter value: " + filterValueString);
            return null;
        }

        /// <summary>
        /// Builds an open SQL expression tree depth-first: all children are loaded before their
        /// parent node is constructed.
        /// </summary>
        private OpenSqlNodeBase LoadSqlFilter(JObject jsonFilter)
        {
            // A missing "children" array or non-object entries in it are treated as no children,
            // so leaves need no empty array.
            var children = (jsonFilter.Value<JArray>("children")?.OfType<JObject>()) ?? Enumerable.Empty<JObject>();
            var childNodes = children.Select(LoadSqlFilter).ToArray()!;

            var filterType = jsonFilter.Value<string>("type");
            var sql = jsonFilter.Value<string>("sql");
            var filterValue = jsonFilter.Value<string>("value");
            // Absent "negative" means false; only SelectionValueSearch nodes use it.
            var negative = jsonFilter["negative"]?.Value<bool>() ?? false;
            // The raw "type" string is mapped to the node enum; when that yields null, the
            // unknown-node fallback below is used.
            var openSqlNodeType = filterType.ToEnumValue<OpenSqlNodeType?>();

            if (openSqlNodeType != null)
            {
                switch (openSqlNodeType)
                {
                    case OpenSqlNodeType.ExpressionRoot:
                        return new OpenSqlExpressionRootNode(sql, childNodes);
                    case OpenSqlNodeType.Table:
                        var tableAlias = jsonFilter.Value<string>("alias");
                        return new OpenSqlTableNode(sql, childNodes, filterValue, tableAlias);
                    case OpenSqlNodeType.TableField:
                        var sourceTableAlias = jsonFilter.Value<string>("sourceTable");
                        return new OpenSqlTableFieldNode(sql, childNodes, sourceTableAlias, filterValue);
                    case OpenSqlNodeType.Number:
                        return new OpenSqlNumberNode(sql, childNodes, filterValue);
                    case OpenSqlNodeType.BoolValue:
                        return new OpenSqlBoolValueNode(sql, childNodes, filterValue);
                    case OpenSqlNodeType.HexNumber:
                        return new OpenSqlHexNumberNode(sql, childNodes, filterValue);
                    case OpenSqlNodeType.CharLiteral:
                        return new OpenSqlCharLiteralNode(sql, childNodes, filterValue);
                    case OpenSqlNodeType.CurrentUser:
                        // The name is read through a delegate, so it is taken whenever the node
                        // calls it, and a session with no owner yields null rather than failing
                        // here.
                        return new OpenSqlCurrentUserNode(() => _session.Owner?.DisplayName, sql, childNodes, filterValue);
                    case OpenSqlNodeType.TeamFilter:
                        var sourceTable = jsonFilter.Value<string>("sourceTable");
                        return new OpenSqlTeamFilterNode(sql, childNodes, sourceTable, filterValue);
                    case OpenSqlNodeType.GwTeamFilterVariable:
                        return new OpenSqlGwTeamFilterVariableNode(sql, childNodes, filterValue);
                    case OpenSqlNodeType.Where:
                        return new OpenSqlWhereNode(sql, childNodes);
                    case OpenSqlNodeType.And:
                        return new OpenSqlAndNode(sql, childNodes);
                    case OpenSqlNodeType.Or:
                        return new OpenSqlOrNode(sql, childNodes);
                    case OpenSqlNodeType.UnaryComparison:
                        return new OpenSqlUnaryComparisonNode(sql, childNodes, filterValue);
                    case OpenSqlNodeType.BinaryComparison:
                        return new OpenSqlBinaryComparisonNode(sql, childNodes, filterValue);
                    case OpenSqlNodeType.Parentheses:
                        return new OpenSqlParenthesesNode(sql, childNodes);
                    case OpenSqlNodeType.ValueList:
                        return new OpenSqlValueListNode(sql, childNodes);
                    case OpenSqlNodeType.SelectionValueSearch:
                        return new OpenSqlSelectionValueSearchNode(sql, childNodes, negative);
                    case OpenSqlNodeType.IsLinkedToWhere:
                        return new OpenSqlIsLinkedToWhereNode(sql, childNodes);
                    case OpenSqlNodeType.IsLinkedToWherePartners:
                        return new OpenSqlIsLinkedToWherePartnersNode(sql, childNodes);
                    case OpenSqlNodeType.IsInDossier:
                        return new OpenSqlIsInDossierNode(sql, childNodes);
                    case OpenSqlNodeType.In:
                        return new OpenSqlInNode(sql, childNodes, filterValue);
                    case OpenSqlNodeType.Not:
                        return new OpenSqlNotNode(sql, childNodes);
                    case OpenSqlNodeType.Null:
                        return new OpenSqlNullNode(sql, childNodes);
                }
            }

            // Reached for unmapped type strings and for any enum value the switch does not list;
            // the raw type, SQL text, value and children are kept.
            return new OpenSqlUnknownNode(filterType, sql, childNodes, filterValue);
        }

        public IEnumerable<IQueryOrdering> LoadOrderBy(JArray jsonOrderBy)
        {
            // The result is lazy, so each ordering is read only when enumerated; a null array
            // gives null rather than an empty sequence.
            return jsonOrderBy?.Select(jsonOrdering => new QueryOrdering()
            {
                Field = jsonOrdering.Value<string>("field"),
                Direction = jsonOrdering.Value<string>("ordering").Equals("DESCENDING") 
                    ? SortOrderDirection.Descending 
                    : SortOrderDirection.Ascending
            });
        }

        /// <summary>
        /// Returns null when the definition or its "permissionOwners" array is missing; otherwise
        /// the filter is keyed by the object type's name.
        /// </summary>
        public TeamFilter LoadTeamFilter(JObject jsonTeamFilter, ObjectType objectType)
        {
            var jsonPermissionOwners = jsonTeamFilter?.Value<JArray>("permissionOwners");
            if (jsonPermissionOwners == null) return null;

            var filterEntries = LoadTeamFilterEntries(jsonPermissionOwners);
            return TeamFilter.CreateWithEntries(objectType.Name, filterEntries);
        }

        /// <summary>
        /// An iterator, so entries are parsed only as the sequence is enumerated; entries whose
        /// type is not CURRENT_USER, OID or NAME are skipped without a warning.
        /// </summary>
        private IEnumerable<TeamFilterEntry> LoadTeamFilterEntries(JArray jsonPermissionOwners)
        {
            foreach (var jsonFilter in jsonPermissionOwners)
            {
                var filterType = jsonFilter.Value<string>("type");
                if (filterType.Equals("CURRENT_USER"))
                {
                    // The current user is stored as a system entry, not as a concrete name or id,
                    // so it is not tied to this session's owner.
                    yield return TeamFilterEntry.CreateSystemEntry(TeamFilterSystemEntry.LoggedInUser);
                    continue;
                }
                if (filterType.Equals("OID"))
                {
                    // OID entries read "value" as an integer id, while NAME entries read it as a
                    // user name string.
                    yield return TeamFilterEntry.CreateByOid(jsonFilter.Value<int>("value"));
                    continue;
                }
                if (filterType.Equals("NAME"))
                {
                    yield return TeamFilterEntry.CreateByUsername(jsonFilter.Value<string>("value"));
                    continue;
                }
            }
        }
    }
}
