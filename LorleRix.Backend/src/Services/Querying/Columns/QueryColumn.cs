/*
 * Builds select-list columns and renders them to SQL: plain fields, a function call over one
 * field, and quoted string constants. Each factory returns null instead of a column when a
 * required input is empty. Each column's ToSql takes a qualifier delegate that turns a field name
 * into its qualified form. Only aliases and constants go through quote-doubling.
 */
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Querying.Columns
{
    public static class QueryColumn
    {
        public static IQueryColumn Field(FieldName fieldName, string alias = null)
        {
            // Returning null lets callers pass the result straight to QueryColumns.Add, which
            // skips nulls.
            if (string.IsNullOrEmpty(fieldName))
            {
                return null;
            }
            return new QueryFieldColumn(fieldName, alias);
        }

        public static IQueryColumn Function(string function, FieldName fieldName, bool distinct = false, string alias = null, bool castFieldToDecimal = false)
        {
            if (string.IsNullOrEmpty(function) || string.IsNullOrEmpty(fieldName))
            {
                return null;
            }

            return new QueryFunctionColumn(function, fieldName, distinct, alias, castFieldToDecimal);
        }

        public static IQueryColumn Constant(string constant, string alias)
        {
            // Unlike the other factories, this one requires an alias, because the constant column
            // always renders an AS clause.
            if (string.IsNullOrEmpty(constant) || string.IsNullOrEmpty(alias))
            {
                return null;
            }

            return new QueryConstantColumn(constant, alias);
        }

        /// <summary>
        /// Doubles single quotes for SQL literals, so O'Brien becomes O''Brien; null stays null.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        private class QueryFieldColumn : IQueryFieldColumn
        {
            public FieldName FieldName { get; }

            public string Alias { get; }

            public QueryFieldColumn(FieldName fieldName, string alias = null)
            {
                FieldName = fieldName;
                Alias = alias;
            }

            public string ToSql(QueryFieldQualifier fieldQualifier)
            {
                // With the qualified name t.Amount and the alias Total this gives t.Amount AS
                // 'Total'; with no alias it gives only the qualified name.
                return $"{fieldQualifier(FieldName)}{(string.IsNullOrEmpty(Alias) ? "" : " AS '" + EscapeLiteral(Alias) + "'")}";
            }
        }

        private class QueryFunctionColumn : IQueryColumn
        {
            private readonly string _function;
            private readonly FieldName _fieldName;
            private readonly bool _distinct;
            private readonly string _alias;
            private readonly bool _castFieldToDecimal;

            public QueryFunctionColumn(string function, FieldName fieldName, bool distinct, string alias, bool castFieldToDecimal)
            {
                _function = function;
                _fieldName = fieldName;
                _distinct = distinct;
                _alias = alias;
                _castFieldToDecimal = castFieldToDecimal;
            }

            public string ToSql(QueryFieldQualifier fieldQualifier)
            {
                var qualifiedFieldName = fieldQualifier(_fieldName);
                if (_castFieldToDecimal)
                {
                    // Multiplying by 1.0 makes an integer column non-integer in SQL arithmetic.
                    // The cast back to FieldName only lets the code reuse the variable.
                    qualifiedFieldName = (FieldName)$"{qualifiedFieldName} * 1.0";
                }

                // Example: function SUM, distinct on, cast on, qualified name t.Amount and alias
                // Total give SUM(DISTINCT t.Amount * 1.0) AS 'Total'.
                var sql = $"{_function}({(_distinct ? "DISTINCT " : "")}{qualifiedFieldName})";
                return sql + (string.IsNullOrEmpty(_alias) ? "" : " AS '" + EscapeLiteral(_alias) + "'");
            }
        }

        private class QueryConstantColumn : IQueryColumn
        {
            private readonly string _constant;
            private readonly string _alias;

            public QueryConstantColumn(string constant, string alias)
            {
                _constant = constant;
                _alias = alias;
            }

            public string ToSql(QueryFieldQualifier fieldQualifier)
            {
                // The qualifier is not used here. The constant ab with the alias Kind renders as
                // 'ab' AS 'Kind'.
                return "'" + EscapeLiteral(_constant) + "' AS '" + EscapeLiteral(_alias) + "'";
            }
        }
    }
}
