/*
 * Contract for a service that takes IQueryModifier instances through AddQueryModifier; its Process
 * takes the same three arguments as a modifier's but returns a Query.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Rest.Common.Util
{
    public interface IQueryModifierService
    {
        Query Process(Query query, IList<string> selectedFields, ObjectTypeName objectTypeName);
        void AddQueryModifier(IQueryModifier queryModifier);
    }
}
