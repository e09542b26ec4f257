/*
 * POSTs one SQL string in a JSON body to the query endpoint, asking for an aggregate of distinct
 * GGUIDs of one object type grouped by one field. The string is rebuilt from the public properties
 * on each read of PostBody. It combines an optional is-linked-to clause, a filter from the
 * injected filter builder and a team filter from the injected team filter builder. Set
 * ObjectTypeName, GroupByField and Aggregation before the body is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.Backend.Rest.Common.Util;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Rest.Common.RestCall
{
	[RestPath("query")]
	[HttpMethodPost("PostBody")]
	[HttpHeader(name: "Content-Type", value: "application/json")]
	public class GetGroupedDataObjectsRestCall : XrmRestCall<GroupedValueList>
	{
		private readonly ITeamFilterStringBuilder _teamFilterStringBuilder;
		private readonly IFilterStringBuilder _filterStringBuilder;

		public ObjectTypeName ObjectTypeName { get; set; }
		public FieldName GroupByField { get; set; }
		public GroupedValueAggregation Aggregation { get; set; }
		public IQueryFilter QueryFilter { get; set; }
		public TeamFilter TeamFilter { get; set; }
		public GUID LinkSourceDataObjectGuid { get; set; }
		public ObjectTypeName LinkSourceObjectTypeName { get; set; }
		public IEnumerable<string> LinkAttibutes { get; set; }

		private JObject PostBody => CreateQueryObject();
		/// <summary>
		/// A link clause needs both a GUID and a non-blank source type; if either is missing, no
		/// link restriction is added.
		/// </summary>
		private bool HasLinkSource => LinkSourceDataObjectGuid != null && HasLinkSourceType;
		private bool HasLinkSourceType => !String.IsNullOrWhiteSpace(LinkSourceObjectTypeName);

		public GetGroupedDataObjectsRestCall(ITeamFilterStringBuilder teamFilterStringBuilder,
			IFilterStringBuilder filterStringBuilder)
		{
			_teamFilterStringBuilder = teamFilterStringBuilder;
			_filterStringBuilder = filterStringBuilder;
		}

		internal JObject CreateQueryObject()
		{
			var queryObject = new JObject();

			queryObject.Add("query", CreateSqlQuery());

			return queryObject;
		}

		JToken CreateSqlQuery()
		{
			var whereString = GenerateWhereString();

			var fields = CreateFieldsString();

			var teamFilter = CreateTeamFilter();

			var orderBy = CreateOrderByString();

			var groupBy = CreateGroupByString();

			// Parts are joined with single spaces, so an empty where or team filter part only
			// leaves extra spaces, e.g. FROM T  GROUP BY F ORDER BY aggregatedValue ASC.
			return $"SELECT {fields} FROM {ObjectTypeName} {whereString} {teamFilter} {groupBy} {orderBy}";
		}

		private string CreateGroupByString()
		{
			return $"GROUP BY {GroupByField}";
		}

		private string CreateOrderByString()
		{
			return $"ORDER BY aggregatedValue ASC";
		}

		private string GenerateWhereString()
		{
			var filters = new List<string>{
				CreateLinkWhereString(),
				CreateFilterString(),
			};

			var whereClauses = filters.Where(whereClause => !String.IsNullOrWhiteSpace(whereClause));
			// Parentheses keep any OR inside a clause within that clause. A link clause plus a
			// filter give WHERE (link) AND (filter).
			var parenthesedWhereClauses = whereClauses.Select(whereClause => $"({whereClause})").ToList();

			if (!parenthesedWhereClauses.Any())
			{
				return string.Empty;
			}

			return $"WHERE {string.Join(" AND ", parenthesedWhereClauses)}";
		}

		private string CreateFilterString()
		{
			if ((QueryFilter != null))
			{
				// Unlike the list base, which passes null for both, this passes the link source
				// type and the queried type to the builder.
				return _filterStringBuilder.Build(QueryFilter, LinkSourceObjectTypeName,
					ObjectTypeName);
			}
			return string.Empty;
		}

		private string CreateLinkWhereString()
		{
			if (!HasLinkSource)
				return null;

			return CreateIsLinkedToWhereClause();
		}

		private string CreateIsLinkedToWhereClause()
		{
			var attributes = "";
			if (LinkAttibutes != null && LinkAttibutes.Any())
			{
				// Each attribute has its quotes doubled and becomes its own ;linkattribute='...'
				// suffix. A null attribute gives an empty literal.
				var attributesStrings = LinkAttibutes.Select(attribute => $";linkattribute='{attribute?.Replace("'", "''")}'");
				attributes = string.Join("", attributesStrings);
			}

			// For type T linked from S with hex H and attribute a this gives
			// T.IsLinkedToWhere(S:WHERE S.GGUID=H;linkattribute='a').
			return
				$"{ObjectTypeName}.IsLinkedToWhere({LinkSourceObjectTypeName}:WHERE {LinkSourceObjectTypeName}.GGUID={LinkSourceDataObjectGuid.AsHexadecimal}{attributes})";
		}

		private string CreateTeamFilter()
		{
			var teamFilterString = _teamFilterStringBuilder.BuildTeamFilterString(TeamFilter);

			if (string.IsNullOrEmpty(teamFilterString))
				return "";

			// The team filter's own object type takes precedence when set; otherwise the queried
			// type is used.
			var objectType = !string.IsNullOrWhiteSpace(TeamFilter?.ObjectTypeName)
				? TeamFilter.ObjectTypeName
				: ObjectTypeName;

			return $"TeamFilter({objectType};{teamFilterString})";
		}

		private string CreateFieldsString()
		{
			// The aggregate function is the Aggregation value's name upper-cased. The type name is
			// also returned as a literal column.
			return $"{GroupByField}, {Aggregation.ToString().ToUpperInvariant()}(DISTINCT GGUID) AS aggregatedValue, '{ObjectTypeName}' AS OBJECT_TYPE_FOR_CUSTOM_QUERY";
		}
	}
}
