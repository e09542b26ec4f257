/*
 * Describes a paged GET of the products available for an opportunity, where ordering, team filter
 * and where-string all come from one Query object. The two injected serializers write the team
 * filter and the filter. Each value is computed on read, so Query can be set or replaced at any
 * time before sending. A null Query, or a null part of it, makes the matching value null.
 */
using System.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/gwopportunity/availableproducts")]
    [QueryParameter("search", "{SearchTerm}")]
    [QueryParameter("entries-per-page", "{EntriesPerPage}")]
    [QueryParameter("team-filter", "{TeamFilterString}")]
    [QueryParameter("page", "{Page}")]
    [QueryParameter("order-by", "{OrderBy}")]
    [QueryParameter("where-string", "{WhereString}")]
    public sealed class GwGetAvailableProductsRestCall : XrmRestCall<DataObjectList>
    {
        private readonly ITeamFilterSerializer _teamFilterSerializer;
        private readonly IQueryFilterSerializer _queryFilterSerializer;

        public string SearchTerm { get; set; }
        /// <summary>
        /// The defaults ask for the first page of 100 entries.
        /// </summary>
        public int EntriesPerPage { get; set; } = 100;
        public int Page { get; set; } = 1;
        public Query Query { get; set; }

        public string OrderBy => GenerateOrderByString();

        public string TeamFilterString => GenerateTeamFilterString();

        public string WhereString => GenerateWhereString();

        public GwGetAvailableProductsRestCall(ITeamFilterSerializer teamFilterSerializer, IQueryFilterSerializer queryFilterSerializer)
        {
            _teamFilterSerializer = teamFilterSerializer;
            _queryFilterSerializer = queryFilterSerializer;
        }

        private string GenerateOrderByString()
        {
            if (Query?.OrderBy == null)
            {
                return null;
            }

            return string.Join(",", Query.OrderBy.Select(CreateQueryOrderingString));
        }

        /// <summary>
        /// Example: orderings on NAME descending and PRICE ascending give "NAME DESC,PRICE" once
        /// GenerateOrderByString joins them.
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

        private string GenerateTeamFilterString()
        {
            if (Query?.TeamFilter == null)
            {
                return null;
            }

            return _teamFilterSerializer.Serialize(Query.TeamFilter);
        }

        private string GenerateWhereString()
        {
            if (Query?.Filter == null)
            {
                return null;
            }

            // The filter is serialized with null for the other two arguments.
            return _queryFilterSerializer.Serialize(Query.Filter, null, null);
        }
    }
}
