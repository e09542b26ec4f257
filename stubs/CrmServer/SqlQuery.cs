// Replacement of the CRM server for tests and local runs: reads and runs the plain SELECT queries the client posts to "query" (columns, FROM one object type, a subquery or a record's DOSSIER, WHERE, GROUP BY with COUNT/SUM/MIN/MAX/AVG, ORDER BY) over the stored records.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace CrmServer
{
    public sealed class SqlQueryException : Exception
    {
        public SqlQueryException(string message) : base(message)
        {
        }
    }

    public sealed class SqlQuery
    {
        private sealed class SelectItem
        {
            public string Column;
            public object Literal;
            public string Alias;
            public string Function;
            public bool Distinct;
        }

        private abstract class Expr
        {
            public abstract object Evaluate(JsonObject fields);
        }

        private sealed class ColumnExpr : Expr
        {
            public string Name;
            public override object Evaluate(JsonObject fields) => ValueOf(FindField(fields, Name));
        }

        private sealed class LiteralExpr : Expr
        {
            public object Value;
            public override object Evaluate(JsonObject fields) => Value;
        }

        private sealed class FuncExpr : Expr
        {
            public Func<JsonObject, object> Body;
            public override object Evaluate(JsonObject fields) => Body(fields);
        }

        private readonly List<string> _tokens;
        private int _position;

        public string ObjectType { get; private set; }
        private readonly List<SelectItem> _select = new List<SelectItem>();
        private bool _selectAll;
        private Expr _where;
        private string _joinSource;
        private string _joinAlias;
        private Func<string, IEnumerable<CrmRecord>> _linked;
        private readonly List<(string Column, bool Descending)> _orderBy = new List<(string, bool)>();
        private SqlQuery _inner;
        private string _groupBy;
        private string _dossierGuid;
        private readonly List<string> _dossierTypes = new List<string>();

        private SqlQuery(string sql)
        {
            _tokens = Tokenize(sql);
        }

        private SqlQuery(List<string> tokens)
        {
            _tokens = tokens;
        }

        private static readonly string[] Aggregates = { "COUNT", "SUM", "MIN", "MAX", "AVG" };

        public static SqlQuery Parse(string sql)
        {
            var query = new SqlQuery(sql ?? string.Empty);
            query.ParseSelect();
            return query;
        }

        public List<JsonObject> Run(IEnumerable<CrmRecord> records, Func<string, IEnumerable<CrmRecord>> linked = null, Func<CrmRecord, CrmRecord, string> linkAttribute = null)
        {
            // FROM SOURCE [AS ALIAS] LINK_JOIN() TARGET WHERE ...: the target records linked to a source record that meets the condition;
            // each row carries the link's attribute (RELATIONNAME) as the linkAttribute function gives it.
            _linked = linked;
            if (_inner != null)
            {
                return Aggregate(_inner.Run(records, linked, linkAttribute));
            }
            if (_dossierGuid != null)
            {
                // FROM DOSSIER(TYPES;SOURCE:0xGUID): the records linked to the source (of those types), as dossier items.
                var items = linked(_dossierGuid).Distinct().Where(other => _dossierTypes.Count == 0 || _dossierTypes.Contains(other.ObjectType, StringComparer.OrdinalIgnoreCase))
                    .Select(other => new JsonObject { ["objectType"] = "DOSSIERITEM", ["fields"] = new JsonObject { ["GGUID"] = other.Guid, ["OBJECTTYPE"] = other.ObjectType,
                        ["KEYWORD"] = (FindField(other.Fields, "KEYWORD") ?? FindField(other.Fields, "NAME"))?.DeepClone(), ["SORTDATE"] = FindField(other.Fields, "START_DT")?.DeepClone() } });
                return Ordered(items, item => (JsonObject)item["fields"]).ToList();
            }
            var sources = new Dictionary<CrmRecord, CrmRecord>();
            IEnumerable<CrmRecord> rows = _joinSource == null
                ? records.Where(record => _where == null || IsTrue(_where.Evaluate(record.Fields)))
                : records.Where(record => (sources[record] = linked(record.Guid).FirstOrDefault(other => string.Equals(other.ObjectType, _joinSource, StringComparison.OrdinalIgnoreCase)
                    && (_where == null || IsTrue(_where.Evaluate(Joined(record, other, _joinAlias)))))) != null).ToList();

            return Ordered(rows, record => record.Fields).Select(record =>
            {
                var row = Project(record);
                var attribute = linkAttribute != null && sources.TryGetValue(record, out var source) ? linkAttribute(record, source) : null;
                if (!string.IsNullOrEmpty(attribute))
                {
                    row["fields"]["RELATIONNAME"] = attribute;
                }
                return row;
            }).ToList();
        }

        // The rows in the ORDER BY's order (as they are without one); fields gives a row's fields.
        private IEnumerable<T> Ordered<T>(IEnumerable<T> rows, Func<T, JsonObject> fields)
        {
            IOrderedEnumerable<T> ordered = null;
            foreach (var (column, descending) in _orderBy)
            {
                Func<T, object> key = row => ValueOf(FindField(fields(row), column));
                if (ordered == null)
                {
                    ordered = descending ? rows.OrderByDescending(key, ValueComparer.Instance) : rows.OrderBy(key, ValueComparer.Instance);
                }
                else
                {
                    ordered = descending ? ordered.ThenByDescending(key, ValueComparer.Instance) : ordered.ThenBy(key, ValueComparer.Instance);
                }
            }
            return ordered ?? rows;
        }

        // SELECT [GROUPFIELD,] 'TEXT' AS ALIAS, COUNT(FIELD) AS ALIAS ... FROM (subquery) [GROUP BY FIELD]: one row per group of the
        // subquery's rows (or one row for all), with the functions worked out over the group.
        private List<JsonObject> Aggregate(List<JsonObject> rows)
        {
            var groups = _groupBy == null
                ? new[] { rows.AsEnumerable() }
                : rows.GroupBy(row => ValueOf(FindField((JsonObject)row["fields"], _groupBy))?.ToString()).Select(group => group.AsEnumerable());
            return groups.Select(group =>
            {
                var fields = new JsonObject();
                foreach (var item in _select)
                {
                    var name = item.Alias ?? StripPrefix(item.Column);
                    var values = group.Select(row => ValueOf(FindField((JsonObject)row["fields"], item.Column))).Where(value => value != null).ToList();
                    if (item.Distinct)
                    {
                        values = values.Distinct().ToList();
                    }
                    var numbers = values.OfType<decimal>().ToList();
                    fields[name] = item.Function switch
                    {
                        null when item.Column == null => JsonValue.Create(item.Literal),
                        null => group.Select(row => FindField((JsonObject)row["fields"], item.Column)).FirstOrDefault()?.DeepClone(),
                        "COUNT" => values.Count,
                        "SUM" => numbers.Sum(),
                        "AVG" => numbers.Count == 0 ? null : numbers.Average(),
                        "MIN" => numbers.Count == 0 ? null : numbers.Min(),
                        _ => numbers.Count == 0 ? null : numbers.Max(),
                    };
                }
                return new JsonObject { ["objectType"] = ObjectType, ["fields"] = fields };
            }).ToList();
        }

        private static JsonObject Joined(CrmRecord target, CrmRecord source, string sourceAlias = null)
        {
            var fields = new JsonObject();
            foreach (var (record, name) in new[] { (target, target?.ObjectType), (source, sourceAlias ?? source.ObjectType) })
            {
                foreach (var pair in record?.Fields ?? new JsonObject())
                {
                    fields[name + "." + pair.Key] = pair.Value?.DeepClone();
                }
            }
            return fields;
        }

        private JsonObject Project(CrmRecord record)
        {
            if (_selectAll)
            {
                return record.ToJson();
            }

            var fields = new JsonObject { ["GGUID"] = record.Guid };
            foreach (var item in _select)
            {
                var name = item.Alias ?? StripPrefix(item.Column);
                fields[name] = item.Column != null ? FindField(record.Fields, item.Column)?.DeepClone() : JsonValue.Create(item.Literal);
            }

            return new JsonObject { ["objectType"] = record.ObjectType, ["fields"] = fields, ["ETAG"] = record.ETag };
        }

        #region Parsing

        private static List<string> Tokenize(string sql)
        {
            var tokens = new List<string>();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    // A comment (a hint such as /* NOADDITIONALQUERYFIELDS */) is skipped.
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                }
                else if (c == '\'')
                {
                    var text = new StringBuilder("'");
                    i++;
                    while (true)
                    {
                        if (i >= sql.Length)
                        {
                            throw new SqlQueryException("Unclosed string literal.");
                        }
                        if (sql[i] == '\'')
                        {
                            if (i + 1 < sql.Length && sql[i + 1] == '\'')
                            {
                                text.Append('\'');
                                i += 2;
                                continue;
                            }
                            i++;
                            break;
                        }
                        text.Append(sql[i++]);
                    }
                    tokens.Add(text.ToString());
                }
                else if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    int end = sql.IndexOf(close, i + 1);
                    if (end < 0)
                    {
                        throw new SqlQueryException("Unclosed name.");
                    }
                    tokens.Add(sql.Substring(i + 1, end - i - 1));
                    i = end + 1;
                }
                else if (char.IsDigit(c) && DateTimeLiteral.Match(sql, i) is { Success: true } date)
                {
                    // An unquoted date-time value, as in START_DT <= 2026-12-16T00:00:00Z, compares as its ISO text.
                    tokens.Add("'" + date.Value);
                    i += date.Length;
                }
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '@' || c == '-' && i + 1 < sql.Length && char.IsDigit(sql[i + 1]) && IsValueStart(tokens))
                {
                    int start = i++;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '.' || sql[i] == '@'))
                    {
                        i++;
                    }
                    tokens.Add(sql.Substring(start, i - start));
                }
                else if ((c == '<' || c == '>' || c == '!') && i + 1 < sql.Length && (sql[i + 1] == '=' || c == '<' && sql[i + 1] == '>'))
                {
                    tokens.Add(sql.Substring(i, 2));
                    i += 2;
                }
                else if ("=<>(),*;:".IndexOf(c) >= 0)
                {
                    tokens.Add(c.ToString());
                    i++;
                }
                else
                {
                    throw new SqlQueryException("Unexpected character '" + c + "'.");
                }
            }
            return tokens;
        }

        private static readonly Regex DateTimeLiteral = new Regex(@"\G\d{4}-\d{2}-\d{2}T[0-9:.]+Z?");

        private static bool IsValueStart(List<string> tokens)
        {
            if (tokens.Count == 0)
            {
                return true;
            }
            var last = tokens[tokens.Count - 1];
            return last == "=" || last == "<" || last == ">" || last == "<=" || last == ">=" || last == "<>" || last == "!=" || last == "(" || last == ",";
        }

        private string Peek => _position < _tokens.Count ? _tokens[_position] : null;

        private bool PeekIs(string keyword) => string.Equals(Peek, keyword, StringComparison.OrdinalIgnoreCase);

        private bool Accept(string keyword)
        {
            if (PeekIs(keyword))
            {
                _position++;
                return true;
            }
            return false;
        }

        private void Expect(string keyword)
        {
            if (!Accept(keyword))
            {
                throw new SqlQueryException("Expected " + keyword + " at '" + (Peek ?? "end") + "'.");
            }
        }

        private string Next()
        {
            if (Peek == null)
            {
                throw new SqlQueryException("Unexpected end of query.");
            }
            return _tokens[_position++];
        }

        private static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "FROM", "WHERE", "GROUP", "ORDER", "BY", "AND", "OR", "NOT", "LIKE", "IS", "NULL", "IN", "AS", "ASC", "DESC", "DISTINCT", "TOP"
        };

        private void ParseSelect()
        {
            Expect("SELECT");
            // SELECT DISTINCT is read and then dropped, so duplicate rows stay in the result,
            // unlike SQL, where DISTINCT keeps only one of each.
            Accept("DISTINCT");
            // TOP n skips its count without using it, so every matching row comes back, unlike
            // SQL's TOP, which returns at most n rows.
            if (Accept("TOP"))
            {
                Next();
            }

            do
            {
                if (Accept("*"))
                {
                    _selectAll = true;
                    continue;
                }

                var token = Next();
                var item = new SelectItem();
                if (Aggregates.Contains(token.ToUpperInvariant()) && Accept("("))
                {
                    item.Function = token.ToUpperInvariant();
                    item.Distinct = Accept("DISTINCT");
                    item.Column = Next();
                    Expect(")");
                }
                else if (token.StartsWith("'"))
                {
                    item.Literal = token.Substring(1);
                }
                else if (IsNumber(token))
                {
                    item.Literal = decimal.Parse(token, CultureInfo.InvariantCulture);
                }
                else if (token.EndsWith(".") && Accept("*"))
                {
                    _selectAll = true;
                    continue;
                }
                else
                {
                    item.Column = token;
                }

                if (Accept("AS") || (Peek != null && !Keywords.Contains(Peek) && Peek != "," && IsName(Peek)))
                {
                    // An alias may stand quoted, as in NAME AS 'NAME'.
                    item.Alias = Next().TrimStart('\'');
                }
                _select.Add(item);
            }
            while (Accept(","));

            Expect("FROM");
            if (Accept("("))
            {
                // A subquery: its tokens up to the matching parenthesis.
                int start = _position, depth = 1;
                while (depth > 0)
                {
                    var token = Next();
                    depth += token == "(" ? 1 : token == ")" ? -1 : 0;
                }
                _inner = new SqlQuery(_tokens.GetRange(start, _position - start - 1));
                _inner.ParseSelect();
                ObjectType = _inner.ObjectType;
            }
            else if (Accept("DOSSIER"))
            {
                // DOSSIER(TYPES;SOURCETYPE:0xGUID[;FLAGS]), TYPES a list or *.
                Expect("(");
                for (var token = Next(); token != ";"; token = Next())
                {
                    if (token != "," && token != "*")
                    {
                        _dossierTypes.Add(token);
                    }
                }
                ObjectType = Next().ToUpperInvariant();
                Expect(":");
                _dossierGuid = Next().Substring(2);
                while (Next() != ")")
                {
                }
            }
            else
            {
                ObjectType = StripPrefix(Next()).ToUpperInvariant();
            }
            var alias = PeekIs("AS") && string.Equals(_tokens.ElementAtOrDefault(_position + 2), "LINK_JOIN", StringComparison.OrdinalIgnoreCase) ? _tokens[(_position += 2) - 1] : null;
            if (Accept("LINK_JOIN"))
            {
                while (Next() != ")")
                {
                }
                _joinSource = ObjectType;
                _joinAlias = alias;
                ObjectType = StripPrefix(Next()).ToUpperInvariant();
            }
            if (Accept("TeamFilter"))
            {
                // TeamFilter(TYPE;LoggedInUser,PublicRecords,...): the replacement keeps no owners, so every record passes.
                while (Next() != ")")
                {
                }
            }

            if (Accept("AS") || (Peek != null && !Keywords.Contains(Peek) && IsName(Peek)))
            {
                // A table alias such as "FROM ADDRESS A" or "FROM ADDRESS AS A" names the same
                // object type.
                Next();
            }

            if (Accept("WHERE"))
            {
                _where = ParseOr();
            }

            // The team filter may also follow the WHERE clause (as in a query for records by their ids).
            if (Accept("TeamFilter"))
            {
                while (Next() != ")")
                {
                }
            }

            if (Accept("GROUP"))
            {
                Expect("BY");
                _groupBy = Next();
            }

            if (Accept("ORDER"))
            {
                Expect("BY");
                do
                {
                    var column = Next();
                    bool descending = Accept("DESC");
                    if (!descending)
                    {
                        Accept("ASC");
                    }
                    _orderBy.Add((column, descending));
                }
                while (Accept(","));
            }

            if (Peek != null)
            {
                throw new SqlQueryException("Unexpected '" + Peek + "'.");
            }
        }

        private Expr ParseOr()
        {
            var left = ParseAnd();
            while (Accept("OR"))
            {
                var l = left;
                var r = ParseAnd();
                left = new FuncExpr { Body = fields => IsTrue(l.Evaluate(fields)) || IsTrue(r.Evaluate(fields)) };
            }
            return left;
        }

        private Expr ParseAnd()
        {
            var left = ParseNot();
            while (Accept("AND"))
            {
                var l = left;
                var r = ParseNot();
                left = new FuncExpr { Body = fields => IsTrue(l.Evaluate(fields)) && IsTrue(r.Evaluate(fields)) };
            }
            return left;
        }

        private Expr ParseNot()
        {
            if (Accept("NOT"))
            {
                var inner = ParseNot();
                return new FuncExpr { Body = fields => !IsTrue(inner.Evaluate(fields)) };
            }
            return ParsePredicate();
        }

        private Expr ParsePredicate()
        {
            if (Accept("("))
            {
                var inner = ParseOr();
                Expect(")");
                return inner;
            }

            if (Peek != null && Peek.EndsWith(".IsLinkedToWhere", StringComparison.OrdinalIgnoreCase))
            {
                // TARGET.IsLinkedToWhere(SOURCE:WHERE condition;link constraints): linked to a SOURCE record that meets the condition.
                Next();
                Expect("(");
                var source = StripPrefix(Next());
                Expect(":");
                Expect("WHERE");
                var condition = ParseOr();
                while (Next() != ")")
                {
                }
                return new FuncExpr { Body = fields => _linked(FindField(fields, "GGUID")?.ToString() ?? string.Empty).Any(other => string.Equals(other.ObjectType, source, StringComparison.OrdinalIgnoreCase)
                    && IsTrue(condition.Evaluate(Joined(null, other)))) };
            }

            if (Peek != null && Peek.EndsWith(".matchesRelevantField", StringComparison.OrdinalIgnoreCase))
            {
                // TYPE.matchesRelevantField('term'): a text field of the record holds the term.
                Next();
                Expect("(");
                var term = ParseOperand();
                Expect(")");
                return new FuncExpr { Body = fields => fields.Any(field => field.Value is JsonValue value && value.TryGetValue<string>(out var text)
                    && text.Contains(ToText(term.Evaluate(fields)), StringComparison.OrdinalIgnoreCase)) };
            }

            var left = ParseOperand();
            var op = Peek?.ToUpperInvariant();
            switch (op)
            {
                case "=":
                case "<>":
                case "!=":
                case "<":
                case ">":
                case "<=":
                case ">=":
                {
                    Next();
                    var right = ParseOperand();
                    return new FuncExpr { Body = fields => Compare(op, left.Evaluate(fields), right.Evaluate(fields)) };
                }
                case "IS":
                {
                    Next();
                    bool negate = Accept("NOT");
                    Expect("NULL");
                    return new FuncExpr { Body = fields => (left.Evaluate(fields) == null) != negate };
                }
                case "NOT":
                case "LIKE":
                case "IN":
                {
                    bool negate = Accept("NOT");
                    if (Accept("LIKE"))
                    {
                        var pattern = ParseOperand();
                        return new FuncExpr { Body = fields => Like(left.Evaluate(fields), pattern.Evaluate(fields)) != negate };
                    }
                    Expect("IN");
                    Expect("(");
                    var values = new List<Expr>();
                    do
                    {
                        values.Add(ParseOperand());
                    }
                    while (Accept(","));
                    Expect(")");
                    return new FuncExpr { Body = fields => values.Any(value => Compare("=", left.Evaluate(fields), value.Evaluate(fields))) != negate };
                }
                default:
                    return left;
            }
        }

        private Expr ParseOperand()
        {
            var token = Next();
            if (token.StartsWith("'"))
            {
                return new LiteralExpr { Value = token.Substring(1) };
            }
            if (token.StartsWith("0x", StringComparison.OrdinalIgnoreCase) && token.Length > 2)
            {
                // A GUID written as a hexadecimal literal compares with the stored GGUID text.
                return new LiteralExpr { Value = token.Substring(2) };
            }
            if (IsNumber(token))
            {
                return new LiteralExpr { Value = decimal.Parse(token, CultureInfo.InvariantCulture) };
            }
            if (string.Equals(token, "NULL", StringComparison.OrdinalIgnoreCase))
            {
                return new LiteralExpr { Value = null };
            }
            if (string.Equals(token, "TRUE", StringComparison.OrdinalIgnoreCase) || string.Equals(token, "FALSE", StringComparison.OrdinalIgnoreCase))
            {
                return new LiteralExpr { Value = string.Equals(token, "TRUE", StringComparison.OrdinalIgnoreCase) };
            }
            if (!IsName(token) || Keywords.Contains(token))
            {
                throw new SqlQueryException("Expected a value at '" + token + "'.");
            }
            return new ColumnExpr { Name = token };
        }

        private static bool IsNumber(string token) => decimal.TryParse(token, NumberStyles.Number, CultureInfo.InvariantCulture, out _) && (char.IsDigit(token[0]) || token[0] == '-');

        private static bool IsName(string token) => token.Length > 0 && (char.IsLetter(token[0]) || token[0] == '_' || token[0] == '@');

        #endregion

        #region Evaluation

        private static string StripPrefix(string name)
        {
            if (name == null)
            {
                return null;
            }
            int dot = name.LastIndexOf('.');
            return dot >= 0 ? name.Substring(dot + 1) : name;
        }

        private static JsonNode FindField(JsonObject fields, string name)
        {
            var plain = StripPrefix(name);
            foreach (var pair in fields)
            {
                if (string.Equals(pair.Key, plain, StringComparison.OrdinalIgnoreCase) || string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Value;
                }
            }
            return null;
        }

        private static object ValueOf(JsonNode node)
        {
            if (!(node is JsonValue value))
            {
                return node?.ToJsonString();
            }
            if (value.TryGetValue(out bool boolean))
            {
                return boolean;
            }
            if (value.TryGetValue(out decimal number))
            {
                return number;
            }
            return value.ToString();
        }

        private static bool IsTrue(object value) => value is bool b ? b : value != null && !(value is decimal d && d == 0);

        private static bool Compare(string op, object left, object right)
        {
            if (left == null || right == null)
            {
                bool bothNull = left == null && right == null;
                return op == "=" ? bothNull : (op == "<>" || op == "!=") && !bothNull;
            }

            int comparison = ValueComparer.Instance.Compare(left, right);
            switch (op)
            {
                case "=": return comparison == 0;
                case "<>":
                case "!=": return comparison != 0;
                case "<": return comparison < 0;
                case ">": return comparison > 0;
                case "<=": return comparison <= 0;
                default: return comparison >= 0;
            }
        }

        private static bool Like(object value, object pattern)
        {
            if (value == null || pattern == null)
            {
                return false;
            }
            var regex = "^" + Regex.Escape(ToText(pattern)).Replace("%", ".*").Replace("_", ".") + "$";
            return Regex.IsMatch(ToText(value), regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        private static string ToText(object value) => value is decimal d ? d.ToString(CultureInfo.InvariantCulture) : value is bool b ? (b ? "1" : "0") : value.ToString();

        private static decimal? ToNumber(object value)
        {
            if (value is decimal d)
            {
                return d;
            }
            if (value is bool b)
            {
                return b ? 1 : 0;
            }
            return decimal.TryParse(value as string, NumberStyles.Number, CultureInfo.InvariantCulture, out var parsed) ? parsed : (decimal?)null;
        }

        private sealed class ValueComparer : IComparer<object>
        {
            public static readonly ValueComparer Instance = new ValueComparer();

            public int Compare(object left, object right)
            {
                if (left == null || right == null)
                {
                    return left == null ? (right == null ? 0 : -1) : 1;
                }
                var leftNumber = ToNumber(left);
                var rightNumber = ToNumber(right);
                if ((left is decimal || right is decimal || left is bool || right is bool) && leftNumber.HasValue && rightNumber.HasValue)
                {
                    return leftNumber.Value.CompareTo(rightNumber.Value);
                }
                return string.Compare(ToText(left), ToText(right), StringComparison.OrdinalIgnoreCase);
            }
        }

        #endregion
    }
}
