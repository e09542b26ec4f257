using System.Collections.Generic;
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
	/// <summary>
	/// Fetches the full dossier of one record, with paging, search and an optional type filter.
	/// </summary>
	[RestPath("type/{ObjectType}/{Gguid}/dossier/full")]
	[QueryParameter(name: "entries-per-page", value: "{EntriesPerPage}")]
	[QueryParameter(name: "page", value: "{Page}")]
	[QueryParameter(name: "search", value: "{SearchTerm}")]
	[QueryParameter(name: "object-types", value: "{ObjectTypesString}")]
	public class GetDossierRestCall : XrmRestCall<DossierDataObjectList>
	{
		/// <summary>
		/// Gets the type name of the data object for which the dossier should be fetched.
		/// </summary>
		private string ObjectType { get; }
		/// <summary>
		/// Gets the Gguid of the data object for which the dossier should be fetched.
		/// </summary>
		private string Gguid { get; }

		/// <summary>
		/// Optional filter
		/// </summary>
		public IEnumerable<ObjectTypeName> ObjectTypes { get; set; }

		/// <summary>
		/// Gets the ObjectTypesString for the query parameter
		/// </summary>
		private string ObjectTypesString => ObjectTypes == null ? string.Empty : string.Join(",", ObjectTypes);
		
		/// <summary>
		/// The amount of entries you want to fetch.
		/// </summary>
		public int? EntriesPerPage { get; set; } = 100;
		/// <summary>
		/// Gets or sets the page you want to fetch.
		/// </summary>
		public int Page { get; set; } = 1;
		/// <summary>
		/// Gets or sets a search term for dossier search
		/// </summary>
		public string SearchTerm { get; set; } = string.Empty;

		/// <summary>
		/// C'tor.
		/// </summary>
		/// <param name="objectTypeName">The type name of the data object for which the dossier should be fetched.</param>
		/// <param name="gguid">The Gguid of the data object for which the dossier should be fetched.</param>
		public GetDossierRestCall(string objectTypeName, string gguid)
		{
			// Both values go into the path as given, with no escaping here.
			ObjectType = objectTypeName;
			Gguid = gguid;
		}
	}
}
