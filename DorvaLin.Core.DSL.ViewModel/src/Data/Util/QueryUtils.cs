/*
 * Extension helpers that build a new Query from an existing one by replacing or combining its
 * filter, ordering and team filter, without modifying either input. Each helper hands back its
 * input query instance unchanged when the override argument is null; otherwise it copies the
 * remaining parts into a fresh Query. Filters are combined through MergeFilters, which wraps them
 * in a LogicFilter only when both are present.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public static class QueryUtils
    {
        /// <summary>
        /// Return a new query by overriding the original query by override query (override filter and ordering, and keep the search from original query)
        /// </summary>
        public static Query Override(this Query originalQuery, Query overrideQuery, bool mergeFilter = true, LogicFilterType filterMergeOperator = LogicFilterType.And)
        {
            // A null override returns the original instance itself, and a null original returns
            // the override instance, so callers may receive a shared object rather than a copy.
            if (overrideQuery == null)
            {
                return originalQuery;
            }

            if (originalQuery == null)
            {
                return overrideQuery;
            }

            IQueryFilter filter;
            // Without merging, the override filter wins when present and the original filter is
            // kept otherwise; ordering and team filter follow the same override-first rule below.
            if (!mergeFilter)
            {
                filter = overrideQuery.Filter ?? originalQuery.Filter;
            }
            else
            {
                filter = MergeFilters(originalQuery.Filter, overrideQuery.Filter, filterMergeOperator);
            }
            
            return new Query
            {
                Filter = filter,
                OrderBy = overrideQuery.OrderBy ?? originalQuery.OrderBy,
                TeamFilter = overrideQuery.TeamFilter ?? originalQuery.TeamFilter
            };
        }

        /// <summary>
        /// Return a new query by override original query with query filter
        /// </summary>
        public static Query OverrideFilter(this Query originalQuery, IQueryFilter queryFilter, bool mergeFilter = true, LogicFilterType filterMergeOperator = LogicFilterType.And)
        {
            if (queryFilter == null)
            {
                return originalQuery;
            }

            // originalQuery may be null here; the result then holds just queryFilter, with no
            // ordering or team filter.
            var filter = mergeFilter ? MergeFilters(originalQuery?.Filter, queryFilter, filterMergeOperator) : queryFilter;
            return new Query()
            {
                Filter = filter,
                OrderBy = originalQuery?.OrderBy,
                TeamFilter = originalQuery?.TeamFilter
            };
        }

        /// <summary>
        /// Return a new query by override origianl query ordering
        /// </summary>
        public static Query OverrideOrderBy(this Query query, IReadOnlyList<IQueryOrdering> orderBy)
        {
            if (orderBy == null)
            {
                return query;
            }

            // A null query is allowed, giving a Query whose only content is the given ordering.
            return new Query
            {
                Filter = query?.Filter,
                OrderBy = orderBy,
                TeamFilter = query?.TeamFilter
            };
        }

        /// <summary>
        /// Return a new query by override origianl query team filter
        /// </summary>
        public static Query OverrideTeamFilter(Query originalQuery, TeamFilter teamFilter)
        {
            // Unlike the other helpers this one is not an extension method, so it is called as
            // QueryUtils.OverrideTeamFilter(query, teamFilter).
            if (teamFilter == null)
            {
                return originalQuery;
            }

            return new Query
            {
                Filter = originalQuery?.Filter,
                OrderBy = originalQuery?.OrderBy,
                TeamFilter = teamFilter
            };
        }

        private static IQueryFilter MergeFilters(IQueryFilter firstFilter, IQueryFilter secondFilter, LogicFilterType mergeOperator)
        {
            // Example: A and B with And give LogicFilter(And, A, B); if only one is non-null it is
            // returned as is, and two nulls give null.
            if (firstFilter != null && secondFilter != null)
            {
                return new LogicFilter(mergeOperator, firstFilter, secondFilter);
            }

            return firstFilter ?? secondFilter;
        }


    }
}
