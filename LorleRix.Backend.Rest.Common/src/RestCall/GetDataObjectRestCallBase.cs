using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Rest.Common.RestCall
{
	/// <summary>
	/// A base rest call class for fetching a data object from a back end rest service.
	/// </summary>
	[RestPath("type/{ObjectType}/{Gguid}")]
	[QueryFlag("tag-as-recently-used", nameof(TagAsRecentlyUsed))]
	[QueryFlag(name: "include-maxjournalid", propertyName: nameof(IncludeMaxJournalId))]
	[QueryFlag(name: "isfavorite", propertyName: nameof(IncludeIsFavorite))]
	[QueryParameter(name: "fields", value: "{FieldsAsList}")]
	public abstract class GetDataObjectRestCallBase : XrmRestCall<DataObject>
	{
		/// <summary>
		/// Gets the type name of the data object.
		/// </summary>
		private string ObjectType { get; }
		/// <summary>
		/// Gets the Gguid of the data object.
		/// </summary>
		private string Gguid { get; }
		/// <summary>
		/// Defines if the data object should be tagged as recently used in the backend server.
		/// </summary>
		public bool TagAsRecentlyUsed { get; set; }
		/// <summary>
		/// Defines if the max journal id of the data object should be fetched.
		/// </summary>
		public bool IncludeMaxJournalId { get; set; }
		/// <summary>
		/// Defines if the the is-favorite flag of the data object should be fetched too.
		/// </summary>
		public bool IncludeIsFavorite { get; set; }

		/// <summary>
		/// The fields to fetch from the data object.
		/// </summary>
		public IEnumerable<FieldName> Fields { get; set; }

		/// <summary>
		/// Gets the representation of possible fields as query parameter
		/// </summary>
		private string FieldsAsList
		{
			get
			{
				// A null list gives an empty parameter value rather than an exception.
				if (this.Fields != null)
				{
					// Joins the FieldName values with commas, for example "NAME,CITY".
					return String.Join(",", this.Fields);
				}
				return String.Empty;
			}
		}

		/// <summary>
		/// C'tor.
		/// </summary>
		/// <param name="objectType">The type name of the data object to be fetched from.</param>
		/// <param name="gguid">The Gguid of the data object to be fetched.</param>
		public GetDataObjectRestCallBase(string objectType, string gguid)
		{
			// Both values are substituted into the RestPath template, which is why these private
			// properties exist.
			ObjectType = objectType;
			Gguid = gguid;
		}
	}
}
