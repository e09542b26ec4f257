/*
 * Runs a dossier search as a POST to the query endpoint, sending a JSON body whose only member
 * holds an SQL string. Page and page size go as query parameters. The SQL is rebuilt on each read
 * of PostBody from ObjectTypes, SearchTerm and the source object fixed at construction.
 */
using System;
using System.Collections.Generic;
using VelreRa.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
	[RestPath("query")]
	[HttpMethodPost("PostBody")]
	[HttpHeader("Content-Type", "application/json")]
	[QueryParameter(name: "entries-per-page", value: "{EntriesPerPage}")]
	[QueryParameter(name: "page", value: "{Page}")]
	public class GetDossierQueryRestCall : XrmRestCall<DossierDataObjectList>
	{
		private string SourceObjectType { get; set; }
		private string SourceGuid { get; }
		private JObject PostBody => CreateQueryObject();

		public IEnumerable<ObjectTypeName> ObjectTypes { get; set; }
		public int? EntriesPerPage { get; set; } = 100;
		public int Page { get; set; } = 1;
		public string SearchTerm { get; set; } = string.Empty;

		public GetDossierQueryRestCall(string sourceObjectType, GUID sourceObjectGuid)
		{
			SourceObjectType = sourceObjectType;
			// The GUID is converted to its hexadecimal form once and reused in every query built
			// later.
			SourceGuid = sourceObjectGuid.AsHexadecimal;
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
            var objectTypesString = GenerateObjectTypesString();

			// With no types and no search term this yields SELECT DISTINCT * FROM DOSSIER(*;S:hex)
			// ORDER BY INSERTTIMESTAMP DESC. A null where part just leaves a gap.
			return $"SELECT DISTINCT * FROM DOSSIER({objectTypesString};{SourceObjectType}:{SourceGuid}) {whereString} ORDER BY INSERTTIMESTAMP DESC";
		}

		private string GenerateWhereString()
		{
		    if (String.IsNullOrWhiteSpace(SearchTerm)) return null;

		    // Quotes are doubled so the literal stays closed, and * becomes %, so it's a* turns
		    // into it''s a%.
		    var fixedSearchTerm = SearchTerm.Replace("'", "''").Replace("*", "%");

		    return $"WHERE matchesRelevantField('{fixedSearchTerm}')";
		}

        private string GenerateObjectTypesString()
	    {
	        var objectTypesString = ObjectTypes != null ? String.Join(",", ObjectTypes) : String.Empty;
            if (String.IsNullOrEmpty(objectTypesString)) objectTypesString = "*";
	        return objectTypesString;
	    }


	}
}
