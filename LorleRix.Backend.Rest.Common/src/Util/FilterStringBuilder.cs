/*
 * Turns a tree of query filters into the backend's textual filter syntax. Build dispatches on the
 * filter kind and recurses through logic filters, so nested AND/OR groups become nested
 * parenthesized expressions. Comparison filters combine a field name, an operator token and a
 * formatted value. Open SQL filters pass their text through with the SOURCE. and TARGET. prefixes
 * replaced by the given type names. Any part that cannot be rendered becomes an empty string,
 * which logic filters drop rather than emit as empty parentheses.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Query.OpenSqlFilter;

namespace LorleRix.Backend.Rest.Common.Util
{
    public class FilterStringBuilder : IFilterStringBuilder
    {
        /// <summary>
        /// The type checks run in order, so a filter matching several kinds is handled by the first
        /// one. An unmatched kind returns an empty string.
        /// </summary>
        public string Build(IQueryFilter filter, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName)
        {
            if (filter is LogicFilter logicFilter)
            {
                return CreateLogicFilterString(logicFilter, sourceObjectTypeName, targetObjectTypeName);
            }
            if (filter is IComparisonFilter comparisonFilter)
            {
                return CreateFilterString(comparisonFilter, sourceObjectTypeName, targetObjectTypeName);
            }
            if (filter is OpenSqlNodeBase openSqlFilter)
            {
                return CreateOpenSqlFilterString(openSqlFilter, sourceObjectTypeName, targetObjectTypeName);
            }
            return string.Empty;
        }

        private string CreateLogicFilterString(LogicFilter filter, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName)
        {
            // Empty results from sub-filters are dropped. The sequence is lazy and is only
            // evaluated by string.Join below.
            var strings = filter.SubFilters.Select(subFilter => Build(subFilter, sourceObjectTypeName, targetObjectTypeName))
                .Where(filterString => !string.IsNullOrEmpty(filterString));

            switch (filter.LogicType)
            {
                case LogicFilterType.And:
                    // Each part is parenthesized, so a = 1 and b IS NULL give (a = 1) AND (b IS
                    // NULL). With no parts left, the result is an empty string.
                    return string.Join(" AND ", strings.Select(filterString => $"({filterString})"));
                case LogicFilterType.Or:
                    return string.Join(" OR ", strings.Select(filterString => $"({filterString})"));
                default:
                    // Any other logic type turns the whole group, with all its sub-filters, into
                    // an empty string.
                    return string.Empty;
            }
        }

        public string CreateFilterString(IComparisonFilter filter, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName)
        {
            // Wrapping filters are unwrapped recursively until a filter that is not a wrapper is
            // reached.
            if (filter is WrappingComparisonFilter wrappingFilter)
            {
                return CreateFilterString(wrappingFilter.WrappedComparisonFilter, sourceObjectTypeName, targetObjectTypeName);
            }

            // The field name is rendered relative to the source and target type names passed down
            // from Build.
            var fieldNameString = filter.FieldName.AddressableFieldName(sourceObjectTypeName, targetObjectTypeName);

            // Null checks need no value, so they return before any value is formatted.
            // IsNullOrEmpty is written as = NULL_OR_EMPTY.
            switch (filter.Operator)
            {
                case ComparisonOperator.IsNull:
                    return $"{fieldNameString} IS NULL";
                case ComparisonOperator.NotNull:
                    return $"{fieldNameString} IS NOT NULL";
                case ComparisonOperator.IsNullOrEmpty:
                    return $"{fieldNameString} = NULL_OR_EMPTY";
            }

            var operatorString = CreateOperatorString(filter.Operator);
            var valueString = CreateValueString(filter, sourceObjectTypeName, targetObjectTypeName);

            // An operator without a token makes the whole comparison empty, so a logic parent
            // drops it. The value has already been formatted by this point.
            if (string.IsNullOrEmpty(operatorString))
            {
                return string.Empty;
            }

            // For example, a Like string filter whose field renders as NAME, with value O'Neil,
            // gives NAME LIKE 'O''Neil'.
            return $"{fieldNameString} {operatorString} {valueString}";
        }

        private string CreateValueString(IComparisonFilter filter, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName)
        {
            string valueString = null;

            // The first case whose type matches wins. A filter type with no case leaves null,
            // which becomes an empty string at the end.
            switch (filter)
            {
                case FieldComparisonFilter fieldFilter:
                    // A field filter compares against another field, so its value is rendered as a
                    // field name instead of being quoted.
                    valueString = (string)((FieldName)fieldFilter.Value).AddressableFieldName(sourceObjectTypeName, targetObjectTypeName);
                    break;
                case StringComparisonFilter stringFilter:
                    valueString = QuoteString(stringFilter.Value);
                    break;
                case GuidComparisonFilter guidFilter:
                    // A null GUID gives null and so an empty value.
                    valueString = guidFilter.Value?.AsHexadecimal;
                    break;
                case GuidAsStringComparisonFilter guidAsStringFilter:
                    // The string value is cast to GUID first, so it is written in the same
                    // AsHexadecimal form as a GuidComparisonFilter value.
                    valueString = ((GUID)guidAsStringFilter.Value)?.AsHexadecimal;
                    break;
                case GuidsComparisonFilter guidsFilter:
                    // GUID lists become a parenthesized comma-separated list such as (h1,h2), and
                    // an empty list gives ().
                    valueString = $"({string.Join(",", guidsFilter.Value.Select(guid => guid.AsHexadecimal))})";
                    break;
                case StringsComparisonFilter stringsFilter:
                    valueString = $"({string.Join(",", stringsFilter.Value.Select(s => QuoteString(s)))})";
                    break;
                case LongComparisonFilter longFilter:
                    valueString = $"{longFilter.Value}";
                    break;
                case BooleanComparisonFilter boolFilter:
                    // Booleans are lowercased, giving true or false.
                    valueString = $"{boolFilter.Value}".ToLowerInvariant();
                    break;
                case DecimalComparisonFilter decimalFilter:
                    // Invariant culture keeps a dot as the decimal separator, so 1.5 stays 1.5
                    // even under a culture that writes 1,5. A null value gives an empty value.
                    valueString = decimalFilter.Value?.ToString(CultureInfo.InvariantCulture);
                    break;
                case DateTimeComparisonFilter dateTimeFilter:
                    valueString = dateTimeFilter.ValueString();
                    break;
            }

            return valueString ?? string.Empty;
        }

        private static string QuoteString(object value)
        {
            // Null becomes '' and each single quote is doubled, so a quote inside the text cannot
            // end the literal.
            var text = value?.ToString() ?? string.Empty;
            return $"'{text.Replace("'", "''")}'";
        }

        private string CreateOperatorString(ComparisonOperator filterOperator)
        {
            // Only these ten operators have tokens. Any other operator, including the null checks
            // handled earlier, maps to an empty string.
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
            }
            return "";
        }

        private string CreateOpenSqlFilterString(OpenSqlNodeBase node, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName)
        {
            var sql = node.Sql;
            // A prefix is replaced only when the matching type name is non-empty; otherwise
            // SOURCE. or TARGET. stays as written.
            if (!string.IsNullOrEmpty((string)sourceObjectTypeName))
            {
                sql = ReplaceTableNameInSql(sql, "SOURCE", sourceObjectTypeName);
            }
            if (!string.IsNullOrEmpty((string)targetObjectTypeName))
            {
                sql = ReplaceTableNameInSql(sql, "TARGET", targetObjectTypeName);
            }
            return sql;
        }

        private string ReplaceTableNameInSql(string sql, string fromTableName, ObjectTypeName toTableName)
        {
            // Matches SOURCE. or TARGET. case-insensitively at a word start and only when a word
            // character follows the dot. With a type name rendering as ADDRESS, source.NAME
            // becomes ADDRESS.NAME, while MYSOURCE.NAME is left alone.
            return Regex.Replace(sql, $"\\b{fromTableName}\\.\\b", $"{toTableName}.", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }
    }
}
