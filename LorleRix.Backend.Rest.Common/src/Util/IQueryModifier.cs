/*
 * Contract for one query-altering step; Process returns void, so any change must land on the
 * passed Query or list.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Rest.Common.Util
{
    public interface IQueryModifier
    {
        void Process(Query query, IList<string> selectedFields, ObjectTypeName objectTypeName);
    }
}
