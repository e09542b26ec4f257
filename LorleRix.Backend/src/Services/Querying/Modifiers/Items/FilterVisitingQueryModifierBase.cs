/*
 * Base for modifiers that rewrite one kind of filter inside a query filter tree. Process first
 * checks, with the same ShouldProcessFilter test, whether any matching filter exists. If none
 * does, or the filter is null, or the session metadata does not know the object type, the input is
 * returned as it stands. Otherwise the cloned tree is rebuilt: matching filters are replaced by
 * ProcessFilter's result, logic filters are recreated around their processed sub filters, and all
 * other filters are kept.
 */
using System.Linq;
using LorleRix.Backend.Session;
using LorleRix.Backend.Session.Metadata;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Services.Querying.Modifiers.Items
{
    public abstract class FilterVisitingQueryModifierBase<TTargetQueryFilter> : IQueryFilterModifier
        where TTargetQueryFilter : IQueryFilter
    {
        private readonly IBackendSession _backendSession;

        protected FilterVisitingQueryModifierBase(IBackendSession backendSession)
        {
            _backendSession = backendSession;
        }

        public IQueryFilter Process(IQueryFilter queryFilter, ObjectTypeName objectTypeName)
        {
            if (queryFilter == null || !_backendSession.Metadata.TryGetObjectType(objectTypeName, out var objectTypeMetadata) || !ContainsFilterToProcess(queryFilter, objectTypeMetadata))
            {
                return queryFilter;
            }

            var clonedQueryFilter = queryFilter.Clone();

            return ProcessQueryFilter(clonedQueryFilter, objectTypeMetadata);
        }
        
        private bool ContainsFilterToProcess(IQueryFilter filter, BackendObjectTypeMetadata objectTypeMetadata)
        {
            // A target-typed filter that is not to be processed still falls through, so a type
            // that is also a LogicFilter has its sub filters searched.
            if (filter is TTargetQueryFilter typedFilter)
            {
                if (ShouldProcessFilter(typedFilter, objectTypeMetadata))
                {
                    return true;
                }
            }

            if(filter is LogicFilter logicFilter)
            {
                return logicFilter.SubFilters.Any(subFilter => ContainsFilterToProcess(subFilter, objectTypeMetadata));
            }

            return false;
        }
        
        private IQueryFilter ProcessQueryFilter(IQueryFilter filter, BackendObjectTypeMetadata objectTypeMetadata)
        {
            if (filter is TTargetQueryFilter typedFilter)
            {
                if (ShouldProcessFilter(typedFilter, objectTypeMetadata))
                {
                    // The replacement is returned as it is, and its own sub filters are not
                    // visited again.
                    return ProcessFilter(typedFilter, objectTypeMetadata);
                }
            }
            
            if (filter is LogicFilter logicFilter)
            {
                // A new LogicFilter with the same logic type is built instead of changing the
                // existing one.
                return new LogicFilter(logicFilter.LogicType, logicFilter.SubFilters.Select(subFilter => ProcessQueryFilter(subFilter, objectTypeMetadata)));
            }

            return filter;
        }

        protected abstract bool ShouldProcessFilter(TTargetQueryFilter filter, BackendObjectTypeMetadata objectTypeMetadata);
        protected abstract IQueryFilter ProcessFilter(TTargetQueryFilter filter, BackendObjectTypeMetadata objectTypeMetadata);
    }
}
