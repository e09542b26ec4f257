/*
 * Describes the paged query for the service agreements offered to a ticket. Callers set plain
 * properties, and computed string properties turn them into query values each time they are read.
 * The injected ITeamFilterSerializer writes the team filter. Fields and orderings are joined with
 * commas, and a null collection gives an empty string.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("type/task/ticket/serviceagreements")]
	[QueryParameter("page", "{Page}")]
	[QueryParameter("entries-per-page", "{EntriesPerPage}")]
	[QueryParameter("team-filter", "{TeamFilterString}")]
	[QueryParameter("search", "{SearchTerm}")]
	[QueryParameter("fields", "{FieldsString}")]
	[QueryParameter("order-by", "{OrderByString}")]
	[QueryParameter("customer-gguid", "{CustomerGuid}")]
	[QueryParameter("submitter-gguid", "{SubmitterGuid}")]
	public class GetServiceAgreementsForTicketRestCall : XrmRestCall<DataObjectList>
	{
		private readonly ITeamFilterSerializer _teamFilterSerializer;

		/// <summary>
		/// No default is set here, so Page and EntriesPerPage stay 0 unless assigned.
		/// </summary>
		public int Page { get; set; }

		public int EntriesPerPage { get; set; }

		public TeamFilter TeamFilter { get; set; }
		/// <summary>
		/// TeamFilter goes to the serializer as it is, including when it is null.
		/// </summary>
		protected string TeamFilterString => _teamFilterSerializer.Serialize(TeamFilter);

		public string SearchTerm { get; set; }

		public IReadOnlyCollection<FieldName> Fields { get; set; }
		private string FieldsString => CreateFieldsString();

		public IEnumerable<IQueryOrdering> OrderBy { get; set; }
		protected string OrderByString => CreateOrderByString();

		public GUID CustomerGuid { get; set; }
		public GUID SubmitterGuid { get; set; }

		public GetServiceAgreementsForTicketRestCall(ITeamFilterSerializer teamFilterSerializer)
		{
			_teamFilterSerializer = teamFilterSerializer;
		}

		private string CreateFieldsString()
		{
			if (Fields == null)
			{
				return string.Empty;
			}

			return string.Join(",", Fields);
		}

		private string CreateOrderByString()
		{
			if (OrderBy == null)
			{
				return string.Empty;
			}

			return string.Join(",", OrderBy.Select(CreateQueryOrderingString));
		}

		/// <summary>
		/// Example: an ordering on a field NAME descending gives "NAME DESC", and ascending gives
		/// just "NAME". CreateOrderByString then joins several orderings with commas.
		/// </summary>
		private string CreateQueryOrderingString(IQueryOrdering ordering)
		{
			var sortDirection = "";
			if (ordering.Direction == SortOrderDirection.Descending)
			{
				sortDirection = " DESC";
			}
			return string.Format("{0}{1}", (string)ordering.Field, sortDirection);
		}
	}
}
