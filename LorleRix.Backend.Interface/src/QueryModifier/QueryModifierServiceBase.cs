/*
 * Runs an ordered list of query modifiers over a copy of a query. Subclasses register modifiers in
 * CreateQueryModifiers, which each subclass constructor must call itself. Process starts from an
 * empty Query when given null and from a clone otherwise, and each modifier changes that copy in
 * registration order.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.Backend.Rest.Common.Util;

namespace LorleRix.Backend.Interface.QueryModifier
{
    public abstract class QueryModifierServiceBase : IQueryModifierService
    {
        protected abstract void CreateQueryModifiers();

        protected IServerDateTimeConverter ServerDateTimeConverter { get; }

        private readonly IList<IQueryModifier> _queryModifiers = new List<IQueryModifier>();

        protected QueryModifierServiceBase(IServerDateTimeConverter serverDateTimeConverter)
        {
            ServerDateTimeConverter = serverDateTimeConverter;
        }

        /// <summary>
        /// Public, so modifiers added later run after those registered at construction.
        /// </summary>
        public void AddQueryModifier(IQueryModifier queryModifier)
        {
            _queryModifiers.Add(queryModifier);
        }

        public Query Process(Query query, IList<string> selectedFields, ObjectTypeName objectTypeName)
        {
            query = query == null ? new Query() : query.Clone();
            foreach (var modifier in _queryModifiers)
            {
                modifier.Process(query, selectedFields, objectTypeName);
            }

            return query;
        }
    }
}
