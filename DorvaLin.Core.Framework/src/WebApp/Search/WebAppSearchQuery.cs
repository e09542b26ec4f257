/*
 * Turns an optional JSON search description into a Query and a show-results flag. The constructor
 * parses once. ParseQueryJson reads the "where", "orderBy" and "showResultsWithEmptySearchTerm"
 * keys, wraps the where text in a filter root node, and hands the orderBy text to ParseOrderBy.
 * ParseOrderBy splits that text on commas and maps each part through the shared regex.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity;

using Query = LorleRix.DomainEntity.Query.Query;
using OpenSqlExpressionRootNode = LorleRix.DomainEntity.Query.OpenSqlFilter.OpenSqlExpressionRootNode;
using OpenSqlNodeBase = LorleRix.DomainEntity.Query.OpenSqlFilter.OpenSqlNodeBase;
using QueryOrdering = LorleRix.DomainEntity.Query.QueryOrdering;
using IQueryOrdering = LorleRix.DomainEntity.Query.IQueryOrdering;

namespace DorvaLin.Core.Framework.WebApp.Search
{
    public class WebAppSearchQuery
    {
        /// <summary>
        /// Null when the input is null, empty or not valid JSON, or when it has neither a where
        /// value nor an orderBy value.
        /// </summary>
        public Query Query { get; }

        /// <summary>
        /// Stays false when the JSON is missing or fails to parse; otherwise it is set even if
        /// Query ends up null.
        /// </summary>
        public bool ShowResultsWithEmptySearchTerm { get; private set; }

        /// <summary>
        /// Built on first use, so an instance whose JSON has no orderBy never creates the regex.
        /// </summary>
        private readonly Lazy<Regex> _orderByPartRegex = new Lazy<Regex>(CreateOrderByRegex);

        public WebAppSearchQuery(string queryJson)
        {
            Query = ParseQueryJson(queryJson);
        }

        private Query ParseQueryJson(string queryJson)
        {
            if (string.IsNullOrEmpty(queryJson))
            {
                return null;
            }

            JObject queryJsonObject;
            try
            {
                queryJsonObject = JObject.Parse(queryJson);
            }
            catch (JsonReaderException)
            {
                return null;
            }

            var openSqlQuery = queryJsonObject["where"]?.Value<string>() ?? string.Empty;
            var orderBy = queryJsonObject["orderBy"]?.Value<string>() ?? string.Empty;
            // Read before the both-empty check below, so the flag is kept for JSON that carries
            // only this key.
            ShowResultsWithEmptySearchTerm = queryJsonObject["showResultsWithEmptySearchTerm"]?.Value<bool>() ?? false;

            if (string.IsNullOrEmpty(openSqlQuery) && string.IsNullOrEmpty(orderBy))
            {
                return null;
            }

            var query = new Query();
            if (!string.IsNullOrEmpty(openSqlQuery))
            {
                query.Filter = new OpenSqlExpressionRootNode(openSqlQuery, Enumerable.Empty<OpenSqlNodeBase>());
            }

            if (!string.IsNullOrEmpty(orderBy))
            {
                query.OrderBy = ParseOrderBy(orderBy).ToArray();
            }

            return query;
        }

        private System.Collections.Generic.IEnumerable<IQueryOrdering> ParseOrderBy(string orderBy)
        {
            // Parts that do not match are dropped, so "name desc,,bad part" gives one ordering; if
            // no part matches, OrderBy becomes an empty array.
            return orderBy.Split(',').Select(ParseOrderByPart).Where(queryOrdering => queryOrdering != null);
        }

        private IQueryOrdering ParseOrderByPart(string orderByPart)
        {
            // Trim allows spaces around commas. The anchored pattern then needs a field name made
            // of word characters, optionally followed by whitespace and ASC or DESC in any case,
            // so "a.b" and "name desc extra" are both rejected.
            var match = _orderByPartRegex.Value.Match(orderByPart.Trim());
            if (!match.Success)
            {
                return null;
            }

            return new QueryOrdering
            {
                Field = (FieldName)match.Groups[1].Value,
                Direction = ParseOrderDirection(match)
            };
        }

        private SortOrderDirection ParseOrderDirection(Match match)
        {
            // An absent direction leaves group 2 empty, which falls through to Ascending; "Name
            // DESC" gives Descending.
            return match.Groups.Count >= 3 && "DESC".Equals(match.Groups[2].Value, StringComparison.OrdinalIgnoreCase)
                ? LorleRix.DomainEntity.SortOrderDirection.Descending
                : LorleRix.DomainEntity.SortOrderDirection.Ascending;
        }

        private static Regex CreateOrderByRegex()
        {
            return new Regex(@"^(\w+)(?:\s+(ASC|DESC))?$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
        }
    }
}
