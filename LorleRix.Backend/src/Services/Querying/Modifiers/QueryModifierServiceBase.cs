/*
 * Holds the filter modifiers and one ordering modifier for a query. ProcessFilter runs the
 * modifiers in the order they were added, each one receiving the previous one's output, so with
 * none registered the filter comes back unchanged. Ordering is passed straight to
 * QueryOrderingModifier.
 */
using System.Collections.Generic;
using LorleRix.Backend.Services.Querying.Columns;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Services.Querying.Modifiers
{
    public abstract class QueryModifierServiceBase : IQueryModifierService
    {
        public void AddQueryFilterModifier(IQueryFilterModifier queryFilterModifier)
        {
            _queryFilterModifiers.Add(queryFilterModifier);
        }

        protected abstract IQueryOrderingModifier QueryOrderingModifier { get; }
        protected abstract void CreateQueryFilterModifiers();

        public IQueryFilter ProcessFilter(IQueryFilter queryFilter, ObjectTypeName objectTypeName)
        {
            var result = queryFilter;

            foreach (var filterModifier in _queryFilterModifiers)
            {
                result = filterModifier.Process(result, objectTypeName);
            }

            return result;
        }

        public IReadOnlyList<IQueryOrdering> ProcessOrdering(IReadOnlyList<IQueryOrdering> queryOrderBy, IQueryColumns queryColumns, ObjectTypeName objectTypeName)
        {
            return QueryOrderingModifier.ProcessOrdering(queryOrderBy, queryColumns, objectTypeName);
        }

        /// <summary>
        /// The list is created at declaration, so it exists before any constructor body runs and
        /// AddQueryFilterModifier can be called from a constructor.
        /// </summary>
        private readonly IList<IQueryFilterModifier> _queryFilterModifiers = new List<IQueryFilterModifier>();
    }
}
