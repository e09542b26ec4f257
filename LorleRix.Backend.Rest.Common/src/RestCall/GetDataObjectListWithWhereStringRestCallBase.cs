/*
 * Adds a where-string query parameter to the paged list call. The value is built from the
 * inherited Query's filter and an optional search term. WhereString is recomputed on every read,
 * so it always reflects the current Query, SearchTerm and ObjectTypeForWhereString, which
 * subclasses set.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.Util;

namespace LorleRix.Backend.Rest.Common.RestCall
{
	[QueryParameter(name: "where-string", value: "{WhereString}")]
	public abstract class GetDataObjectListWithWhereStringRestCallBase : GetDataObjectListRestCallBase
	{
		private readonly IFilterStringBuilder _filterStringBuilder;

		public string WhereString => CreateWhereString();
		public string SearchTerm { get; set; }
		protected string ObjectTypeForWhereString { get; set; }

		public GetDataObjectListWithWhereStringRestCallBase(ITeamFilterStringBuilder teamFilterStringBuilder,
			IFilterStringBuilder filterStringBuilder) : base(teamFilterStringBuilder)
		{
			_filterStringBuilder = filterStringBuilder;
		}

		private string CreateWhereString()
		{
			var stringParts = new List<string>
			{
				CreateFilterWhereString(),
				CreateSearchWhereString(),
			};

			// Blank parts are dropped before joining, so a lone part has no AND and no parts give
			// an empty string. For example, filter X=1 with search a'b on type T gives (X=1) AND
			// T.matchesRelevantField('a''b').
			return string.Join(" AND ", stringParts.Where(part => !string.IsNullOrWhiteSpace(part)));
		}

		private string CreateFilterWhereString()
		{
			var filterQueryString = _filterStringBuilder.Build(Query?.Filter, null, null);
			if (string.IsNullOrWhiteSpace(filterQueryString))
				return null;

			return $"({filterQueryString})";
		}

		private string CreateSearchWhereString()
		{
			if (string.IsNullOrWhiteSpace(SearchTerm))
				return "";

			var escapedSearchTerm = SearchTerm.Replace("'", "''");

			return $"{ObjectTypeForWhereString}.matchesRelevantField('{escapedSearchTerm}')";
		}
	}
}
