/*
 * Renders a query filter tree as a SQL-like filter string. Serialize dispatches on the filter
 * kind: logic filters recurse through Serialize for each sub-filter, comparison filters become
 * field-operator-value text built from CreateOperatorString and CreateValueString, and open SQL
 * nodes get their SOURCE and TARGET prefixes replaced by the given object type names. Field names
 * are made addressable against the source and target types, and date values are formatted by the
 * injected date-time handler. Unsupported filters, operators or logic types yield an empty string,
 * which enclosing logic filters skip.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using LorleRix.Backend.Services.Dates;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Query.OpenSqlFilter;
 
namespace LorleRix.Backend.Services.Querying.Serializers
{
    public class QueryFilterSerializer : IQueryFilterSerializer
    {
        private readonly IBackendDateTimeHandler _backendDateTimeHandler;
 
        public QueryFilterSerializer(IBackendDateTimeHandler backendDateTimeHandler)
        {
            _backendDateTimeHandler = backendDateTimeHandler;
        }
 
        public string Serialize(IQueryFilter filter, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName)
        {
            switch (filter)
            {
                case LogicFilter logicFilter:
                    return CreateLogicFilterString(logicFilter, sourceObjectTypeName, targetObjectTypeName);

                case IComparisonFilter comparisonFilter:
                    return CreateFilterString(comparisonFilter, sourceObjectTypeName, targetObjectTypeName);

                // A contradiction renders as a condition that is never true.
                case ContradictionFilter _:
                    return "0 = 1";

                case OpenSqlNodeBase openSqlNodeBase:
                    return CreateOpenSqlFilterString(openSqlNodeBase, sourceObjectTypeName, targetObjectTypeName);

                default:
                    // Unknown filter kinds produce an empty string, which CreateLogicFilterString
                    // drops.
                    return string.Empty;
            }
        }
 
        private string CreateLogicFilterString(LogicFilter filter, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName)
        {
            // Sub-filters are serialized recursively and empty results removed, so an And of "a =
            // 1", an unsupported filter and "b = 2" gives "(a = 1) AND (b = 2)"; if all are empty
            // the result is empty.
            IEnumerable<string> subFiltersStrings = filter.SubFilters
                .Select(subFilter => Serialize(subFilter, sourceObjectTypeName, targetObjectTypeName))
                .Where(filterString => !string.IsNullOrEmpty(filterString));
 
            switch (filter.LogicType)
            {
                case LogicFilterType.And:
                    // Each part is parenthesized so nested Or groups keep their meaning inside an
                    // And.
                    return string.Join(" AND ", subFiltersStrings.Select(filterString => "(" + filterString + ")"));
 
                case LogicFilterType.Or:
                    return string.Join(" OR ", subFiltersStrings.Select(filterString => "(" + filterString + ")"));
 
                default:
                    return string.Empty;
            }
        }
 
        public string CreateFilterString(IComparisonFilter filter, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName)
        {
            switch (filter)
            {
                // Wrapping filters are unwrapped recursively, and selection-value filters take
                // their own function syntax, both before the field name is resolved.
                case WrappingComparisonFilter filterTag:
                    return CreateFilterString(filterTag.WrappedComparisonFilter, sourceObjectTypeName, targetObjectTypeName);

                case SelectionValueComparisonFilter selectionValueComparisonFilter:
                    return CreateSelectionValueFilterString(selectionValueComparisonFilter, sourceObjectTypeName, targetObjectTypeName);
            }
 
            FieldName addressableFieldName = filter.FieldName.AddressableFieldName(sourceObjectTypeName, targetObjectTypeName);
 
            switch (filter.Operator)
            {
                case ComparisonOperator.IsNull:
                    return $"{addressableFieldName} IS NULL";

                case ComparisonOperator.NotNull:
                    return $"{addressableFieldName} IS NOT NULL";

                case ComparisonOperator.IsNullOrEmpty:
                    // NULL_OR_EMPTY is emitted as a keyword, not as a quoted value.
                    return $"{addressableFieldName} = NULL_OR_EMPTY";

                default:
                    string operatorString = CreateOperatorString(filter.Operator);
                    string valueString = CreateValueString(filter, sourceObjectTypeName, targetObjectTypeName);
 
                    // An operator without a mapping makes the whole comparison empty instead of
                    // emitting a dangling field name.
                    return string.IsNullOrEmpty(operatorString)
                               ? string.Empty
                               : $"{addressableFieldName} {operatorString} {valueString}";
            }
        }
 
        private string CreateValueString(IComparisonFilter filter, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName)
        {
            string valueString = null;

            switch (filter)
            {
                case FieldComparisonFilter filterTag:
                    // The value here is another field, so it is written as an addressable column
                    // reference without quotes.
                    valueString = (string)((FieldName)filterTag.Value).AddressableFieldName(sourceObjectTypeName, targetObjectTypeName);

                    break;

                case StringComparisonFilter filterTag:
                    // Single quotes are doubled, so O'Brien becomes 'O''Brien'.
                    valueString = CreateSqlStringValue(filterTag.Value);

                    break;

                case GuidComparisonFilter filterTag:
                    // A null GUID gives null here, which becomes an empty string at the end.
                    valueString = filterTag.Value?.AsHexadecimal;

                    break;

                case GuidAsStringComparisonFilter filterTag:
                    valueString = ((GUID)filterTag.Value)?.AsHexadecimal;

                    break;

                case GuidsComparisonFilter filterTag:
                    // List values for IN are written as their hexadecimal forms, comma-separated
                    // inside parentheses.
                    valueString = "(" + string.Join(",", filterTag.Value.Select(guid => guid.AsHexadecimal)) + ")";

                    break;

                case StringsComparisonFilter filterTag:
                    valueString = "(" + string.Join(",", filterTag.Value.Select(CreateSqlStringValue)) + ")";

                    break;

                case LongComparisonFilter filterTag:
                    valueString = filterTag.Value?.ToString();

                    break;

                case BooleanComparisonFilter filterTag:
                    // Booleans are lower-cased to true or false.
                    valueString = filterTag.Value.ToString().ToLowerInvariant();

                    break;

                case DecimalComparisonFilter filterTag:
                    // Invariant culture keeps the decimal point, so 1.5 never becomes 1,5.
                    valueString = filterTag.Value?.ToString(CultureInfo.InvariantCulture);

                    break;

                case DateTimeComparisonFilter filterTag:
                    // The date handler is given the object type of the filter's own field, which
                    // may differ from the target type.
                    FieldName addressableFieldName = filterTag.FieldName.AddressableFieldName(sourceObjectTypeName, targetObjectTypeName);

                    valueString = CreateSqlDateTimeValue(addressableFieldName, targetObjectTypeName, filterTag.Value);

                    break;

                case SelectionValueComparisonFilter filterTag:
                    valueString = filterTag.Value?.AsHexadecimal;

                    break;
            }
 
            // Null values, such as a missing GUID, become an empty string.
            return valueString ?? string.Empty;
        }
 
        private string CreateOperatorString(ComparisonOperator filterOperator)
        {
            switch (filterOperator)
            {
                case ComparisonOperator.Equal:
                    return "=";

                case ComparisonOperator.NotEqual:
                    return "!=";

                case ComparisonOperator.LessThan:
                    return "<";

                case ComparisonOperator.LessThanOrEqual:
                    return "<=";

                case ComparisonOperator.GreaterThan:
                    return ">";

                case ComparisonOperator.GreaterThanOrEqual:
                    return ">=";

                case ComparisonOperator.Like:
                    return "LIKE";

                case ComparisonOperator.NotLike:
                    return "NOT LIKE";

                case ComparisonOperator.NotLikeOrNull:
                    return "NOT_LIKE_OR_NULL";

                case ComparisonOperator.In:
                    return "IN";

                default:
                    // An empty operator string signals an unsupported operator to
                    // CreateFilterString.
                    return "";
            }
        }
 
        private string CreateOpenSqlFilterString(OpenSqlNodeBase node, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName)
        {
            string sql = node.Sql;
 
            // Each placeholder is replaced only when the matching type name is given; otherwise it
            // stays in the SQL unchanged.
            if (!string.IsNullOrEmpty(sourceObjectTypeName))
            {
                sql = ReplaceTableNameInSql(sql, "SOURCE", sourceObjectTypeName);
            }
 
            if (!string.IsNullOrEmpty(targetObjectTypeName))
            {
                sql = ReplaceTableNameInSql(sql, "TARGET", targetObjectTypeName);
            }
 
            return sql;
        }
 
        private string ReplaceTableNameInSql(string sql, string fromTableName, ObjectTypeName toTableName)
        {
            // Case-insensitive whole-word match of the prefix followed by a dot and a word
            // character: with source type Person, "source.Name" becomes "Person.Name" while
            // "MYSOURCE.Name" is left alone.
            return Regex.Replace(sql, @"\b" + fromTableName + @"\.\b", $"{toTableName}.", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
        }
 
        private string CreateSqlStringValue(string value)
        {
            // A null value becomes the empty literal ''.
            return $"'{value?.Replace("'", "''") ?? ""}'";
        }
 
        private string CreateSqlDateTimeValue(FieldName addressableFieldName, ObjectTypeName targetObjectTypeName, DateTime? value)
        {
            addressableFieldName.ExtractObjectTypeNameAndFieldName(out ObjectTypeName addressablObjectTypeName, out FieldName fieldName);
            // When the addressable name carries no object type prefix, the target type is used.
            addressablObjectTypeName = addressablObjectTypeName ?? targetObjectTypeName;
 
            // A null date is rendered as NULL.
            return value.HasValue
                       ? _backendDateTimeHandler.SerializeFilterValue(addressablObjectTypeName, fieldName, value.Value)
                       : "NULL";
        }
 
        private string CreateSelectionValueFilterString(IComparisonFilter filter, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName)
        {
            // Equal maps to ContainsSelectionValue; every other operator maps to
            // NotContainsSelectionValue.
            string sqlFunctionName = filter.Operator == DomainEntity.Query.ComparisonOperator.Equal
                                         ? "ContainsSelectionValue"
                                         : "NotContainsSelectionValue";
 
            FieldName addressableFieldName = filter.FieldName.AddressableFieldName(sourceObjectTypeName, targetObjectTypeName);
            // CreateValueString gives the selection value's hexadecimal form, so the result reads
            // like "ContainsSelectionValue(Field ; value)", with an empty value when it is null.
            string selectionValueSql = CreateValueString(filter, sourceObjectTypeName, targetObjectTypeName);
 
            return $"{sqlFunctionName}({addressableFieldName} ; {selectionValueSql})";
        }
    }
}
