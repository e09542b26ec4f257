/*
 * Describes a query attached to a command parameter, with a title, a filter and an ordering.
 * ToBackendQuery turns it into a backend Query that carries the same filter and ordering.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.Model.Command.Property
{
    public class CommandParameterQueryProperty
    {
        public string Title { get; }
        public IQueryFilter Filter { get; }
        public IReadOnlyList<IQueryOrdering> OrderBy { get; }

        public CommandParameterQueryProperty(string title, IQueryFilter filter, IEnumerable<IQueryOrdering> orderBy)
        {
            Title = title;
            Filter = filter;
            // Copies the ordering into an array, so later changes to the caller's sequence have no
            // effect. A null ordering stays null.
            OrderBy = orderBy?.ToArray();
        }

        /// <summary>
        /// Builds a new Query on each call, but the filter object and the ordering array are
        /// shared, not copied.
        /// </summary>
        public Query ToBackendQuery()
        {
            return new Query
            {
                Filter = Filter,
                OrderBy = OrderBy
            };
        }
    }
}
