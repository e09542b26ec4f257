using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.Model.Context
{
    /// <summary>
    /// A context item query, which means a search query with filter and ordering.
    /// </summary>
    public class ContextItemQueryDefinition
    {
        /// <summary>
        /// The filter.
        /// </summary>
        public IQueryFilter Filter { get; }
        /// <summary>
        /// The ordering definision
        /// </summary>
        public IReadOnlyList<IQueryOrdering> OrderBy { get; }
        /// <summary>
        /// The team filter
        /// </summary>
        public TeamFilter TeamFilter { get; }

        /// <summary>
        /// Creates a new context item query.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="orderBy">The ordering definition.</param>
        /// <param name="teamFilter">The team filter</param>
        public ContextItemQueryDefinition(IQueryFilter filter, IEnumerable<IQueryOrdering> orderBy, TeamFilter teamFilter)
        {
            // Filter and team filter are kept as the given instances, not copied.
            Filter = filter;
            // The ordering is snapshot into an array, so later changes to the source sequence are
            // not seen. A null ordering stays null rather than becoming empty.
            OrderBy = orderBy?.ToArray();
            TeamFilter = teamFilter;
        }

        /// <summary>
        /// Creates a new context item query from a <see cref="Query"/>
        /// </summary>
        /// <param name="query">The query and its components</param>
        public ContextItemQueryDefinition(Query query) : this(query.Filter, query.OrderBy, query.TeamFilter)
        {
        }

        /// <summary>
        /// Converts the current <see cref="ContextItemQueryDefinition"/> to a <see cref="Query"/>
        /// </summary>
        /// <returns>The converted <see cref="Query"/></returns>
        public Query ToBackendQuery()
        {
            // Each call builds a new Query, but it shares this definition's filter, ordering array
            // and team filter instances. The query passed to the other constructor must not be
            // null, because it is dereferenced there.
            return new Query
            {
                Filter = Filter,
                OrderBy = OrderBy,
                TeamFilter = TeamFilter
            };
        }
    }
}
