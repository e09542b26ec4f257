using System.Collections.Generic;
using System.Linq;
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.Backend.Rest.Common.Util;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    /// <summary>
    /// A base rest call class for fetching a data object list from a back end rest service.
    /// </summary>
    [QueryParameter(name: "entries-per-page", value: "{EntriesPerPage}")]
    [QueryParameter(name: "page", value: "{Page}")]
    public abstract class GetDataObjectListRestCallBase : XrmRestCall<DataObjectList>
    {
        /// <summary>
        /// The builder is only used when TeamFilterString is read, so a null builder is not noticed
        /// until the query is built.
        /// </summary>
        private readonly ITeamFilterStringBuilder _teamFilterStringBuilder;

        /// <summary>
        /// The fields to fetch.
        /// </summary>
        public IEnumerable<string> Fields { get; set; }
        /// <summary>
        /// Get or sets the type name of the object. 
        /// </summary>
        public ObjectTypeName ObjectTypeName { get; set; }
        /// <summary>
        /// Gets or sets the QueryParameter.
        /// </summary>
        public Query Query { get; set; }
        /// <summary>
        /// Gets or sets the TeamFilter
        /// </summary>
        public TeamFilter TeamFilter { get; set; }


        /// <summary>
        /// Gets or sets the page you want to fetch.
        /// </summary>
        public int Page { get; set; } = 1;
        /// <summary>
        /// The amount of entries you want to fetch.
        /// </summary>
        public int EntriesPerPage { get; set; } = 100;
        /// <summary>
        /// Gets the used TeamFilterString for the rest call query parameter.
        /// </summary>
        protected string TeamFilterString => _teamFilterStringBuilder.BuildTeamFilterString(TeamFilter);
        /// <summary>
        /// Gets the fields string for the rest call query parameter.
        /// </summary>
        protected string FieldsString => Fields == null ? string.Empty : string.Join(",", Fields);
        /// <summary>
        /// Gets the used OrderByString for the rest call query parameter.
        /// </summary>
        protected string OrderByString => Query?.OrderBy == null ? "" : string.Join(",", Query.OrderBy.Select(GetOrderByString));

        /// <summary>
        /// C'tor.
        /// </summary>
        /// <param name="teamFilterStringBuilder">Is used to build a team filter string.</param>
        public GetDataObjectListRestCallBase(ITeamFilterStringBuilder teamFilterStringBuilder)
        {
            // Held for the lifetime of the call; no null check is made here.
            _teamFilterStringBuilder = teamFilterStringBuilder;
        }

        /// <summary>
        /// Renders one ordering as "Field" or "Field DESC", for example "NAME DESC"; any direction
        /// other than Desc gets no suffix, so the server's default order applies.
        /// </summary>
        private string GetOrderByString(IQueryOrdering ordering)
        {
            var direction = "";
            if (ordering.Direction == SortOrderDirection.Descending)
                direction = " DESC";
            // Several orderings are joined by commas in OrderByString, giving for example "NAME
            // DESC,CITY".
            return $"{ordering.Field}{direction}";
        }
    }
}
